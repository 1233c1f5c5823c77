using Zenterel.Models.Filters;
using Zenterel.Models.Filters.Attributes;
using Zenterel.Models.Media;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Attributes;

/// <summary>
/// Shifts the preview's chosen filesystem timestamp by <see cref="TimeShifterOptions.Amount"/> units (negative goes
/// back); months and years follow the calendar. A result outside the supported dates leaves the timestamp as it was.
/// </summary>
[FilterPalette(FilterGroup.Attributes, "Time Shifter")]
public sealed record TimeShifterFilter(TimeShifterOptions Options) : BaseFilter, IFixedApplyToFilter
{
    public TimeShifterFilter()
        : this(new TimeShifterOptions(TimestampField.Modified, 1, TimeShiftUnit.Hour))
    {
    }

    public override string Type => "TimeShifter";

    public string FixedApplyToLabel => FixedFilterApplyToLabels.ForTimestampField(Options.TimestampField);

    protected internal override void ApplyCore(RenameItem item) =>
        item.Preview.UpdateTimestamp(Options.TimestampField, current =>
        {
            DateTime shifted = TimeShift.Add(current, Options.Amount, Options.Unit);
            return FileTimestampDateLimits.IsInRange(DateOnly.FromDateTime(shifted)) ? shifted : current;
        });
}
