/*
 * Edits a letters case filter: the mode decides which extra settings matter, and IsCapitalizeMode
 * and IsWeirdCaseMode are refreshed with it so the view shows only the matching fields. All four
 * settings are sent on every apply whatever the mode, so values belonging to a hidden mode are
 * kept in the options.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters.Case;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Case;

/// <summary>Letters Case: the casing style, Capitalize's skip words and Weird Case's settings.</summary>
internal sealed partial class LettersCaseFilterEditorViewModel : FilterOptionsEditorViewModel
{
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsCapitalizeMode), nameof(IsWeirdCaseMode))]
    private LettersCaseMode _mode;

    [ObservableProperty]
    private string _capitalizeSkipWords = string.Empty;

    /// <summary>
    /// Nullable so an emptied number box gives null rather than failing.
    /// </summary>
    [ObservableProperty]
    private decimal? _weirdUppercaseChance;

    [ObservableProperty]
    private bool _weirdFixedPlaces;

    public LettersCaseFilterEditorViewModel(FilterChainStepViewModel step) : base(step) => SyncFromFilter();

    public bool IsCapitalizeMode => Mode == LettersCaseMode.Capitalize;

    public bool IsWeirdCaseMode => Mode == LettersCaseMode.WeirdCase;

    protected override void SyncFromFilter()
    {
        if (Step.Filter is LettersCaseFilter filter)
        {
            LoadWithoutApplying(() =>
            {
                Mode = filter.Options.Mode;
                CapitalizeSkipWords = filter.Options.CapitalizeSkipWords;
                WeirdUppercaseChance = filter.Options.CapitalPercent;
                WeirdFixedPlaces = filter.Options.FixedPlaces;
            });
        }
    }

    partial void OnModeChanged(LettersCaseMode value) => _Apply();

    partial void OnCapitalizeSkipWordsChanged(string value) => _Apply();

    partial void OnWeirdUppercaseChanceChanged(decimal? value) => _Apply();

    partial void OnWeirdFixedPlacesChanged(bool value) => _Apply();

    private void _Apply()
    {
        if (IsLoading || Step.Filter is not LettersCaseFilter filter)
        {
            return;
        }

        // A null chance is sent as 0, and the chance passes through ClampToInt with bounds 0 and
        // 100; null skip words are sent as empty.
        var options = new LettersCaseOptions(Mode, CapitalizeSkipWords ?? string.Empty,
            ClampToInt(WeirdUppercaseChance ?? 0, 0, 100), WeirdFixedPlaces);
        ApplyIfChanged(filter, filter with { Options = options });
    }
}
