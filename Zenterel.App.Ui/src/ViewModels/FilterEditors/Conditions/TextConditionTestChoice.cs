using System.Collections.Generic;
using Zenterel.Filters.Conditions;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Conditions;

/// <summary>
/// Display-friendly wrapper around
/// <see cref="TextConditionTest"/>; the combo box binds to
/// <see cref="All"/> and pulls values back through
/// <see cref="Test"/>.
/// </summary>
internal sealed record TextConditionTestChoice(
    TextConditionTest Test,
    string DisplayName)
{
    /// <summary>
    /// Ordering matches the <see cref="TextConditionTest"/>
    /// enum declaration so a round trip through the enum cast
    /// preserves index.
    /// </summary>
    public static IReadOnlyList<TextConditionTestChoice> All { get; } =
    [
        new TextConditionTestChoice(TextConditionTest.IsEmpty, "is empty"),
        new TextConditionTestChoice(TextConditionTest.IsNotEmpty, "is not empty"),
        new TextConditionTestChoice(TextConditionTest.Equal, "equals"),
        new TextConditionTestChoice(TextConditionTest.NotEqual, "does not equal"),
        new TextConditionTestChoice(TextConditionTest.Contains, "contains"),
        new TextConditionTestChoice(TextConditionTest.NotContains, "does not contain"),
        new TextConditionTestChoice(TextConditionTest.StartsWith, "starts with"),
        new TextConditionTestChoice(TextConditionTest.DoesNotStartWith, "does not start with"),
    ];

    /// <summary>
    /// Default and fallback test (<see cref="TextConditionTest.Equal"/>);
    /// mirrors the spec's new-condition default.
    /// </summary>
    public static TextConditionTestChoice Equal { get; } = All[2];

    /// <summary>
    /// Returns the matching choice, or <see cref="Equal"/>
    /// when no match exists. Drives editor combo-box first-paint.
    /// </summary>
    public static TextConditionTestChoice For(TextConditionTest test)
    {
        // Matches on Test only; an enum value with no entry in All falls through to Equal.
        foreach (TextConditionTestChoice option in All)
        {
            if (option.Test == test)
            {
                return option;
            }
        }

        // Equal is taken as All[2], so inserting or reordering entries ahead of it changes which
        // choice becomes the default and fallback.
        return Equal;
    }

    /// <summary>
    /// True when the test takes a comparison argument (every
    /// test except the two value-only ones).
    /// </summary>
    public bool NeedsCompare => Test.NeedsCompare();

    /// <summary>
    /// Returns only the label, so controls that render items through ToString show "equals" rather
    /// than the record's generated member listing.
    /// </summary>
    public override string ToString() => DisplayName;
}
