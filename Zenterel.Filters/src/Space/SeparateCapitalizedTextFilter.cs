using System.Text.RegularExpressions;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Space;

/// <summary>
/// Puts the item's word separator between run-together capitalized words: before a capital that follows a lower-case
/// letter, and before the last capital of a capital run that a lower-case letter follows
/// ("MyHTMLFile" → "My HTML File").
/// </summary>
[FilterPalette(FilterGroup.Space, "Separate Capitalized Text")]
public sealed partial record SeparateCapitalizedTextFilter(FilterTarget Target, StringApplyScope Scope)
    : StringFilter(Target, Scope)
{
    public SeparateCapitalizedTextFilter()
        : this(new FileNameTarget(), StringApplyScope.Whole)
    {
    }

    public override string Type => "SeparateCapitalizedText";

    protected override string Transform(string text, RenameItem item) =>
        _WordStarts().Replace(text, item.WordSeparator.ToString());

    [GeneratedRegex(@"(?<=\p{Ll})(?=\p{Lu})|(?<=\p{Lu})(?=\p{Lu}\p{Ll})")]
    private static partial Regex _WordStarts();
}
