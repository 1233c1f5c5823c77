using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters.Replace;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Replace;

/// <summary>Replacer: what to find, what to put instead (a template), and the match options.</summary>
internal sealed partial class ReplacerFilterEditorViewModel : FilterOptionsEditorViewModel
{
    [ObservableProperty]
    private string _find = string.Empty;

    [ObservableProperty]
    private string _replacement = string.Empty;

    public ReplacerFilterEditorViewModel(FilterChainStepViewModel step) : base(step)
    {
        Options = new ReplacerMatchOptionsViewModel(_Apply);
        SyncFromFilter();
    }

    public ReplacerMatchOptionsViewModel Options { get; }

    public string FindPlaceholder => "Text to find";

    public string FindToolTip => "Literal text, a wildcard pattern (* and ?) or a regular expression, as the mode says.";

    public string ReplacementWatermark => "Leave empty to remove";

    public string ReplaceToolTip => "The replacement; it may hold tokens such as <counter> (and $1 in Regex mode).";

    protected override void SyncFromFilter()
    {
        if (Step.Filter is ReplacerFilter filter)
        {
            LoadWithoutApplying(() =>
            {
                Find = filter.Options.Search;
                Replacement = filter.Options.Replace;
                Options.Load(filter.Options.Match);
            });
        }
    }

    partial void OnFindChanged(string value) => _Apply();

    partial void OnReplacementChanged(string value) => _Apply();

    private void _Apply()
    {
        if (!IsLoading && Step.Filter is ReplacerFilter filter)
        {
            var options = new ReplacerOptions(Find ?? string.Empty, Replacement ?? string.Empty, Options.ToOptions());
            ApplyIfChanged(filter, filter with { Options = options });
        }
    }
}
