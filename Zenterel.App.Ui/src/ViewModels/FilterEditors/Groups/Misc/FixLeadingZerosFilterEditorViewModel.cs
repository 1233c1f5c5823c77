using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters.Misc;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Misc;

/// <summary>Fix Leading Zeros: the number width, how many numbers, and the two switches.</summary>
internal sealed partial class FixLeadingZerosFilterEditorViewModel : FilterOptionsEditorViewModel
{
    [ObservableProperty]
    private decimal? _widthSpinValue;

    [ObservableProperty]
    private decimal? _maxFixCountSpinValue;

    [ObservableProperty]
    private bool _removeExtraZeros;

    [ObservableProperty]
    private bool _wholeWordOnly;

    public FixLeadingZerosFilterEditorViewModel(FilterChainStepViewModel step) : base(step) => SyncFromFilter();

    protected override void SyncFromFilter()
    {
        if (Step.Filter is FixLeadingZerosFilter filter)
        {
            LoadWithoutApplying(() =>
            {
                WidthSpinValue = filter.Options.Width;
                MaxFixCountSpinValue = filter.Options.MaxCount;
                RemoveExtraZeros = filter.Options.RemoveExtraZeros;
                WholeWordOnly = filter.Options.WholeWordOnly;
            });
        }
    }

    partial void OnWidthSpinValueChanged(decimal? value) => _Apply();

    partial void OnMaxFixCountSpinValueChanged(decimal? value) => _Apply();

    partial void OnRemoveExtraZerosChanged(bool value) => _Apply();

    partial void OnWholeWordOnlyChanged(bool value) => _Apply();

    private void _Apply()
    {
        if (IsLoading || Step.Filter is not FixLeadingZerosFilter filter)
        {
            return;
        }

        var options = new FixLeadingZerosOptions(ClampToInt(WidthSpinValue ?? 0, 0, 999), ClampToInt(MaxFixCountSpinValue ?? 0, 0, 9999),
            RemoveExtraZeros, WholeWordOnly);
        ApplyIfChanged(filter, filter with { Options = options });
    }
}
