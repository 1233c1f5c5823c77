using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters.Trimming;
using Zenterel.Models.Rename;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Trimming;

/// <summary>Trim Between: removes the characters between two positions, each counted from the left or the right.</summary>
internal sealed partial class TrimBetweenFilterEditorViewModel : FilterOptionsEditorViewModel
{
    [ObservableProperty]
    private decimal? _startValue;

    [ObservableProperty]
    private Side _startAnchor;

    [ObservableProperty]
    private decimal? _endValue;

    [ObservableProperty]
    private Side _endAnchor;

    public TrimBetweenFilterEditorViewModel(
        FilterChainStepViewModel step,
        Func<string?>? resolveSampleSourceFolderPath,
        Func<string, RenameItem?>? resolveRenameItemByFullPath,
        Func<IReadOnlyList<RenameItem>>? resolveSampleRenameItems) : base(step)
    {
        TrimHelper = new VisualTrimHelperViewModel(step, resolveSampleRenameItems);
        SyncFromFilter();
    }

    public IReadOnlyList<Side> AnchorOptions { get; } = Enum.GetValues<Side>();

    public VisualTrimHelperViewModel TrimHelper { get; }

    protected override void SyncFromFilter()
    {
        if (Step.Filter is TrimBetweenFilter filter)
        {
            LoadWithoutApplying(() =>
            {
                StartValue = filter.Options.From.Value;
                StartAnchor = filter.Options.From.Side;
                EndValue = filter.Options.To.Value;
                EndAnchor = filter.Options.To.Side;
            });
            TrimHelper.Refresh();
        }
    }

    partial void OnStartValueChanged(decimal? value) => _Apply();

    partial void OnStartAnchorChanged(Side value) => _Apply();

    partial void OnEndValueChanged(decimal? value) => _Apply();

    partial void OnEndAnchorChanged(Side value) => _Apply();

    private void _Apply()
    {
        if (IsLoading || Step.Filter is not TrimBetweenFilter filter)
        {
            return;
        }

        var options = new TrimBetweenFilterOptions(
            new Position(ClampToInt(StartValue ?? 1, 1, 9999), StartAnchor),
            new Position(ClampToInt(EndValue ?? 1, 1, 9999), EndAnchor));
        ApplyIfChanged(filter, filter with { Options = options });
        TrimHelper.Refresh();
    }
}
