using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters.Misc;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Misc;

/// <summary>Path Mover: the root folder and the sub-folder (may hold a template) the items move into.</summary>
internal sealed partial class PathMoverFilterEditorViewModel : FilterOptionsEditorViewModel
{
    [ObservableProperty]
    private string _rootFolder = string.Empty;

    [ObservableProperty]
    private string _subFolder = string.Empty;

    public PathMoverFilterEditorViewModel(FilterChainStepViewModel step) : base(step) => SyncFromFilter();

    protected override void SyncFromFilter()
    {
        if (Step.Filter is PathMoverFilter filter)
        {
            LoadWithoutApplying(() =>
            {
                RootFolder = filter.Options.RootFolder;
                SubFolder = filter.Options.SubFolder;
            });
        }
    }

    partial void OnRootFolderChanged(string value) => _Apply();

    partial void OnSubFolderChanged(string value) => _Apply();

    private void _Apply()
    {
        if (!IsLoading && Step.Filter is PathMoverFilter filter)
        {
            ApplyIfChanged(filter, filter with { Options = new PathMoverOptions(RootFolder ?? string.Empty, SubFolder ?? string.Empty) });
        }
    }
}
