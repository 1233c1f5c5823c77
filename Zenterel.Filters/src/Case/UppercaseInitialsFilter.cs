using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Case;

/// <summary>
/// Upper-cases the first letter of each word (split by the item's word separator) and leaves the other letters as
/// they are ("the iPod story" → "The IPod Story").
/// </summary>
[FilterPalette(FilterGroup.Case, "Uppercase Initials")]
public sealed record UppercaseInitialsFilter(FilterTarget Target, StringApplyScope Scope) : StringFilter(Target, Scope)
{
    public UppercaseInitialsFilter()
        : this(new FileNameTarget(), StringApplyScope.Whole)
    {
    }

    public override string Type => "UppercaseInitials";

    protected override string Transform(string text, RenameItem item) =>
        WordCase.EachWord(text, item.WordSeparator, (word, _) => WordCase.UpperFirstLetter(word));
}
