/*
 * Edits a Time Shifter filter: the timestamp field, a nullable decimal amount and a unit. Each
 * change goes through _Apply to ApplyIfChanged, and SyncFromFilter loads all three under
 * LoadWithoutApplying.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters.Attributes;
using Zenterel.Models.Media;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Attributes;

/// <summary>Time Shifter: which timestamp, a signed amount and its unit.</summary>
internal sealed partial class TimeShifterFilterEditorViewModel : FilterOptionsEditorViewModel
{
    /// <summary>
    /// Bounds of the amount written to the filter; _Apply casts them to int for ClampToInt.
    /// </summary>
    public const decimal AmountMin = -99999;
    public const decimal AmountMax = 99999;

    [ObservableProperty]
    private TimestampFieldChoice _selectedTimestampField = TimestampFieldChoice.All[0];

    [ObservableProperty]
    private decimal? _amount;

    [ObservableProperty]
    private TimeShiftUnit _selectedUnit = TimeShiftUnit.Hour;

    public TimeShifterFilterEditorViewModel(FilterChainStepViewModel step) : base(step) => SyncFromFilter();

    public IReadOnlyList<TimestampFieldChoice> TimestampFields => TimestampFieldChoice.All;

    /// <summary>
    /// Every member of TimeShiftUnit, for the unit combo.
    /// </summary>
    public IReadOnlyList<TimeShiftUnit> Units { get; } = Enum.GetValues<TimeShiftUnit>();

    protected override void SyncFromFilter()
    {
        if (Step.Filter is not TimeShifterFilter filter)
        {
            return;
        }

        TimeShifterOptions o = filter.Options;
        LoadWithoutApplying(() =>
        {
            SelectedTimestampField = TimestampFieldChoice.For(o.TimestampField);
            Amount = o.Amount;
            SelectedUnit = o.Unit;
        });
    }

    partial void OnSelectedTimestampFieldChanged(TimestampFieldChoice value) => _Apply();

    partial void OnAmountChanged(decimal? value) => _Apply();

    partial void OnSelectedUnitChanged(TimeShiftUnit value) => _Apply();

    private void _Apply()
    {
        if (IsLoading || Step.Filter is not TimeShifterFilter filter || SelectedTimestampField is null)
        {
            return;
        }

        // A cleared amount counts as 0; otherwise the value is rounded away from zero and clamped,
        // so 2.5 becomes 3, -2.5 becomes -3 and 150000 becomes 99999. Amount itself keeps what was
        // typed; only the filter gets the clamped value.
        int amount = ClampToInt(Amount ?? 0, (int)AmountMin, (int)AmountMax);
        ApplyIfChanged(filter, filter with { Options = new TimeShifterOptions(SelectedTimestampField.Field, amount, SelectedUnit) });
    }
}
