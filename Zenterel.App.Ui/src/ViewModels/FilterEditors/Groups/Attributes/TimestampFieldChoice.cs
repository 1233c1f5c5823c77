using System.Collections.Generic;
using System.Linq;
using Zenterel.Models.Media;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Attributes;

/// <summary>
/// Display-friendly record of <see cref="TimestampField"/>; the
/// combo box binds to the <see cref="All"/> list, the editor maps
/// back using <see cref="Field"/>.
/// </summary>
internal sealed record TimestampFieldChoice(
    TimestampField Field,
    string DisplayName)
{
    /// <summary>
    /// Order matches the <see cref="TimestampField"/> enum
    /// declaration so a round trip through the enum cast does not
    /// shift indices.
    /// </summary>
    public static IReadOnlyList<TimestampFieldChoice> All { get; } =
    [
        new(TimestampField.Creation, "Creation"),
        new(TimestampField.Modified, "Last Write"),
        new(TimestampField.Access, "Last Access"),
    ];

    /// <summary>
    /// Returns the choice for <paramref name="field"/>, or the
    /// "Last Write" choice when no match exists.
    /// </summary>
    public static TimestampFieldChoice For(TimestampField field)
    {
        // Matches on Field only, so DisplayName has no effect on the lookup. A scan is enough for
        // three entries.
        foreach (TimestampFieldChoice choice in All)
        {
            if (choice.Field == field)
            {
                return choice;
            }
        }

        // Fallback for any enum value with no entry in All, such as an out-of-range cast. First
        // throws if the Last Write entry is ever removed from All.
        return All.First(c => c.Field == TimestampField.Modified);
    }

    /// <summary>
    /// Returns only the label, so a control that renders items through ToString shows "Last Write"
    /// and not the record's generated member listing.
    /// </summary>
    public override string ToString() => DisplayName;
}
