using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Case;

/// <summary>Sets the item's sentence-end characters for the later steps; the name itself is left as it is.</summary>
[FilterPalette(FilterGroup.Case, "Sentence End Characters")]
public sealed record SentenceEndCharactersFilter(SentenceEndCharactersOptions Options) : BaseFilter
{
    public SentenceEndCharactersFilter()
        : this(new SentenceEndCharactersOptions(".!?"))
    {
    }

    public override string Type => "SentenceEndCharacters";

    protected internal override void ApplyCore(RenameItem item) => item.SentenceEndChars = Options.Chars;
}
