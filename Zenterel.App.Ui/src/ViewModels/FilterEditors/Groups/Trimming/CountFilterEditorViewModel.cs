using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters;
using Zenterel.Filters.Trimming;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Trimming;

/// <summary>Trim Left/Right and Extract Left/Right: the number of characters, with the trim sample.</summary>
internal sealed partial class CountFilterEditorViewModel : FilterOptionsEditorViewModel
{
    [ObservableProperty]
    private decimal? _count;

    public CountFilterEditorViewModel(
        FilterChainStepViewModel step,
        Func<string?>? resolveSampleSourceFolderPath,
        Func<string, RenameItem?>? resolveRenameItemByFullPath,
        Func<IReadOnlyList<RenameItem>>? resolveSampleRenameItems) : base(step)
    {
        TrimHelper = new VisualTrimHelperViewModel(step, resolveSampleRenameItems);
        SyncFromFilter();
    }

    public VisualTrimHelperViewModel TrimHelper { get; }

    public string CountToolTip => Step.Filter switch
    {
        TrimLeftFilter => "Removes this many characters from the start.",
        TrimRightFilter => "Removes this many characters from the end.",
        ExtractLeftFilter => "Keeps only this many characters from the start.",
        ExtractRightFilter => "Keeps only this many characters from the end.",
        _ => string.Empty,
    };

    protected override void SyncFromFilter()
    {
        if (Step.Filter is ICountOptionsFilter filter)
        {
            LoadWithoutApplying(() => Count = filter.Options.Count);
            TrimHelper.Refresh();
        }
    }

    partial void OnCountChanged(decimal? value)
    {
        if (IsLoading || Step.Filter is not ICountOptionsFilter filter)
        {
            return;
        }

        ApplyIfChanged(Step.Filter, filter.WithOptions(new CountFilterOptions(ClampToInt(value ?? 0, 0, 9999))));
        TrimHelper.Refresh();
    }
}
