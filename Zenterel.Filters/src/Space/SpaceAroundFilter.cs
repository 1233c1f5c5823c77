using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Space;

/// <summary>Inserts the item's word separator on both sides of each trigger character ("a-b" → "a - b").</summary>
[FilterPalette(FilterGroup.Space, "Space Around")]
public sealed record SpaceAroundFilter(FilterTarget Target, SpaceAroundOptions Options, StringApplyScope Scope)
    : StringFilter(Target, Scope)
{
    public SpaceAroundFilter()
        : this(new FileNameTarget(), new SpaceAroundOptions("-", AlphaNumOnly: false), StringApplyScope.Whole)
    {
    }

    public override string Type => "SpaceAround";

    protected override string Transform(string text, RenameItem item) =>
        SpaceInsert.Around(text, Options.Chars, item.WordSeparator, Options.AlphaNumOnly, before: true);
}
