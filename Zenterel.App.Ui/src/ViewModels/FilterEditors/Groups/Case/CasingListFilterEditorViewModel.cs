/*
 * Edits a casing list filter: the word list is shown as one space-joined string, parsed back into
 * a list on each edit, and sent with the sentence-start flag. LoadDefaults sets the built-in list
 * through the Words property, so it goes through the same handler and applies like typed text.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters.Case;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Case;

/// <summary>Casing List: the words (space-separated) whose casing is applied, and the sentence-start option.</summary>
internal sealed partial class CasingListFilterEditorViewModel : FilterOptionsEditorViewModel
{
    /// <summary>The built-in list: title-case exceptions, particles and media acronyms.</summary>
    public const string DefaultWords =
        "a an the and but or nor of in on at to by for with from as vs. feat. ft. van von der de la le du da del " +
        "CD DVD HD SD TV MP3 AAC FLAC DJ MC UK USA EU NYC LA II III IV VI VII VIII IX XI XII RMX OST EP LP";

    [ObservableProperty]
    private string _words = string.Empty;

    [ObservableProperty]
    private bool _uppercaseSentenceInitial;

    public CasingListFilterEditorViewModel(FilterChainStepViewModel step) : base(step) => SyncFromFilter();

    protected override void SyncFromFilter()
    {
        if (Step.Filter is CasingListFilter filter)
        {
            LoadWithoutApplying(() =>
            {
                // Joined with single spaces, a form that _Apply splits back to the same list.
                Words = string.Join(' ', filter.Options.Words);
                UppercaseSentenceInitial = filter.Options.AlwaysUppercaseSentenceStart;
            });
        }
    }

    [RelayCommand]
    private void LoadDefaults() => Words = DefaultWords;

    partial void OnWordsChanged(string value) => _Apply();

    partial void OnUppercaseSentenceInitialChanged(bool value) => _Apply();

    private void _Apply()
    {
        if (IsLoading || Step.Filter is not CasingListFilter filter)
        {
            return;
        }

        // Splits on spaces, tabs, line breaks and commas and drops empty pieces; for example "a,
        // the\nCD" gives ["a", "the", "CD"], while "vs." keeps its period.
        List<string> words = [.. (Words ?? string.Empty).Split([' ', '\t', '\r', '\n', ','], StringSplitOptions.RemoveEmptyEntries)];
        // If the parsed words match the current list item by item, the current list instance is
        // kept, so changing only spacing or commas gives options holding the same list as before;
        // a record compares such a list member by reference.
        var options = new CasingListOptions(words.SequenceEqual(filter.Options.Words) ? filter.Options.Words : words, UppercaseSentenceInitial);
        ApplyIfChanged(filter, filter with { Options = options });
    }
}
