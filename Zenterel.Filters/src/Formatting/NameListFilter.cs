using Zenterel.Filters.Formatting.FormatString;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Formatting;

/// <summary>
/// Gives the item the list entry of its row (the first entry to the first row of the Rename List), between the
/// Prefix and Suffix templates. Rows past the end of the list keep their text.
/// </summary>
[FilterPalette(FilterGroup.Formatting, "Name List")]
public sealed record NameListFilter(FilterTarget Target, NameListOptions Options, StringApplyScope Scope) : StringFilter(Target, Scope)
{
    private Formatter _prefix = FormatStringCompiler.EmptyFormatter;
    private Formatter _suffix = FormatStringCompiler.EmptyFormatter;

    public NameListFilter()
        : this(new FileNameTarget(), new NameListOptions(), StringApplyScope.Whole)
    {
    }

    public override string Type => "NameList";

    protected override void _Setup()
    {
        _prefix = FormatStringCompiler.CompileOrLiteral(Options.Prefix);
        _suffix = FormatStringCompiler.CompileOrLiteral(Options.Suffix);
    }

    protected override string Transform(string text, RenameItem item)
    {
        IReadOnlyList<string> entries = Options.Entries ?? [];
        int row = item.Preview.RenameListIndex;
        return row >= 0 && row < entries.Count ? _prefix(item) + entries[row] + _suffix(item) : text;
    }
}
