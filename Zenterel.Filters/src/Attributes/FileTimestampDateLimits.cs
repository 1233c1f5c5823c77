namespace Zenterel.Models.Filters.Attributes;

/// <summary>
/// The dates a filesystem timestamp can take: a Windows FILETIME starts on 1601-01-01, and dates from year 9999 on
/// leave no room for the time-zone offset when the local time is stored as UTC.
/// </summary>
public static class FileTimestampDateLimits
{
    public static DateOnly Min { get; } = new(1601, 1, 2);

    public static DateOnly Max { get; } = new(9998, 12, 31);

    public static bool IsInRange(DateOnly date) => date >= Min && date <= Max;
}
