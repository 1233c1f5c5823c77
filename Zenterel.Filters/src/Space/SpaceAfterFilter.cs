/*
 * Filter that inserts the item's word separator after each trigger character, through SpaceInsert
 * with before false.
 */
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Space;

/// <summary>Inserts the item's word separator after each trigger character ("a,b" → "a, b").</summary>
[FilterPalette(FilterGroup.Space, "Space After")]
public sealed record SpaceAfterFilter(FilterTarget Target, SpaceAfterOptions Options, StringApplyScope Scope)
    : StringFilter(Target, Scope)
{
    public SpaceAfterFilter()
        : this(new FileNameTarget(), new SpaceAfterOptions(",", AlphaNumOnly: false), StringApplyScope.Whole)
    {
    }

    public override string Type => "SpaceAfter";

    /// <summary>
    /// No separator goes at the end, before an existing separator or before another trigger; with
    /// AlphaNumOnly "a,b" gets one but "a,!" does not.
    /// </summary>
    protected override string Transform(string text, RenameItem item) =>
        SpaceInsert.Around(text, Options.Chars, item.WordSeparator, Options.AlphaNumOnly, before: false);
}
