using Zenterel.Models.Media;

namespace Zenterel.Models.Filters.Attributes;

/// <summary>The fixed "apply to" labels of the filters that edit a filesystem timestamp.</summary>
public static class FixedFilterApplyToLabels
{
    public static string ForTimestampField(TimestampField field) => field switch
    {
        TimestampField.Creation => "Date created",
        TimestampField.Modified => "Date modified",
        TimestampField.Access => "Date accessed",
        _ => throw new ArgumentOutOfRangeException(nameof(field), field, null),
    };
}
