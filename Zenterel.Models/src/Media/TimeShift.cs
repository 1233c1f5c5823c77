/*
 * Names the three filesystem timestamps a shift can edit and the units it counts in. TimeShift.Add
 * maps each unit onto the matching DateTime.Add call.
 */
namespace Zenterel.Models.Media;

/// <summary>A file's filesystem timestamps.</summary>
public enum TimestampField
{
    Creation,
    Modified,
    Access,
}

public enum TimeShiftUnit
{
    Second,
    Minute,
    Hour,
    Day,
    Month,
    Year,
}

/// <summary>
/// AddMonths and AddYears clamp the day, so 31 January plus one month gives the last day of
/// February.
/// </summary>
public static class TimeShift
{
    /// <summary>Adds <paramref name="amount"/> units; months and years follow the calendar.</summary>
    public static DateTime Add(DateTime value, int amount, TimeShiftUnit unit) => unit switch
    {
        TimeShiftUnit.Second => value.AddSeconds(amount),
        TimeShiftUnit.Minute => value.AddMinutes(amount),
        TimeShiftUnit.Hour => value.AddHours(amount),
        TimeShiftUnit.Day => value.AddDays(amount),
        TimeShiftUnit.Month => value.AddMonths(amount),
        TimeShiftUnit.Year => value.AddYears(amount),
        _ => throw new ArgumentOutOfRangeException(nameof(unit), unit, null),
    };
}
