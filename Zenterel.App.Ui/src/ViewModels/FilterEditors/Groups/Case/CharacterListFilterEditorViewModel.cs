/*
 * One editor serves two filter types, capitalize-after and sentence-end characters, each of which
 * keeps a single string of characters. The label, tooltip and the options record built on edit are
 * all chosen by the type of Step.Filter. The string is passed on as typed, with no splitting or
 * removal of repeats.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters.Case;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Case;

/// <summary>Capitalize After and Sentence End Characters: one list of characters.</summary>
internal sealed partial class CharacterListFilterEditorViewModel : FilterOptionsEditorViewModel
{
    [ObservableProperty]
    private string _chars = string.Empty;

    public CharacterListFilterEditorViewModel(FilterChainStepViewModel step) : base(step) => SyncFromFilter();

    /// <summary>
    /// Any filter that is not the sentence-end filter gets the capitalize-after label and tooltip.
    /// </summary>
    public string CharsLabel => Step.Filter is SentenceEndCharactersFilter ? "Sentence ends after:" : "Capitalize after:";

    public string CharsToolTip => Step.Filter is SentenceEndCharactersFilter
        ? "Characters that end a sentence, for the filters after this one (default .!?)."
        : "The letter after any of these characters is upper-cased.";

    protected override void SyncFromFilter() => LoadWithoutApplying(() =>
    {
        // For a filter of any other type the current Chars is kept, so loading changes nothing.
        Chars = Step.Filter switch
        {
            CapitalizeAfterFilter after => after.Options.Chars,
            SentenceEndCharactersFilter ends => ends.Options.Chars,
            _ => Chars,
        };
    });

    partial void OnCharsChanged(string value)
    {
        if (IsLoading)
        {
            return;
        }

        // A filter of any other type gets nothing applied, and a null value is sent as an empty
        // string.
        switch (Step.Filter)
        {
            case CapitalizeAfterFilter after:
                ApplyIfChanged(after, after with { Options = new CapitalizeAfterOptions(value ?? string.Empty) });
                break;
            case SentenceEndCharactersFilter ends:
                ApplyIfChanged(ends, ends with { Options = new SentenceEndCharactersOptions(value ?? string.Empty) });
                break;
        }
    }
}
