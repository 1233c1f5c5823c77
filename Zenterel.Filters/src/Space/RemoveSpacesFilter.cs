/*
 * Filter that deletes every plain space (U+0020) in the scoped text; tabs and other whitespace are
 * kept.
 */
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Space;

/// <summary>Removes every space ("my file" → "myfile").</summary>
[FilterPalette(FilterGroup.Space, "Remove Spaces")]
public sealed record RemoveSpacesFilter(FilterTarget Target, StringApplyScope Scope) : StringFilter(Target, Scope)
{
    public RemoveSpacesFilter()
        : this(new FileNameTarget(), StringApplyScope.Whole)
    {
    }

    public override string Type => "RemoveSpaces";

    /// <summary>
    /// The ordinal comparison matches only the exact space character.
    /// </summary>
    protected override string Transform(string text, RenameItem item) => text.Replace(" ", "", StringComparison.Ordinal);
}
