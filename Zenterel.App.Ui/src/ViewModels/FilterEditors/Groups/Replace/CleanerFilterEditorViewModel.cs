using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters.Replace;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Replace;

/// <summary>Cleaner: the characters to clean, the illegal-characters switch and the optional replacement.</summary>
internal sealed partial class CleanerFilterEditorViewModel : FilterOptionsEditorViewModel
{
    [ObservableProperty]
    private string _customChars = string.Empty;

    [ObservableProperty]
    private bool _removeIllegalChars;

    [ObservableProperty]
    private bool _replaceWith;

    [ObservableProperty]
    private string _replacement = string.Empty;

    public CleanerFilterEditorViewModel(FilterChainStepViewModel step) : base(step) => SyncFromFilter();

    protected override void SyncFromFilter()
    {
        if (Step.Filter is CleanerFilter filter)
        {
            LoadWithoutApplying(() =>
            {
                CustomChars = filter.Options.CustomCharsToRemove;
                RemoveIllegalChars = filter.Options.RemoveIllegalChars;
                ReplaceWith = filter.Options.ReplaceWith.Length > 0;
                if (ReplaceWith)
                {
                    Replacement = filter.Options.ReplaceWith;
                }
            });
        }
    }

    partial void OnCustomCharsChanged(string value) => _Apply();

    partial void OnRemoveIllegalCharsChanged(bool value) => _Apply();

    partial void OnReplaceWithChanged(bool value) => _Apply();

    partial void OnReplacementChanged(string value) => _Apply();

    // An empty replacement deletes, as does an unchecked "Replace with".
    private void _Apply()
    {
        if (!IsLoading && Step.Filter is CleanerFilter filter)
        {
            var options = new CleanerOptions(RemoveIllegalChars, CustomChars ?? string.Empty, ReplaceWith ? Replacement ?? string.Empty : string.Empty);
            ApplyIfChanged(filter, filter with { Options = options });
        }
    }
}
