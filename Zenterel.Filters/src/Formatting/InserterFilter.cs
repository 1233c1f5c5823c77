using Zenterel.Filters.Formatting.FormatString;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Formatting;

/// <summary>
/// <see cref="Text"/> (a format string) goes in at the 1-based <see cref="Position"/>, counted from the
/// <see cref="Origin"/>: from the Beginning 1 is before the first character, from the End 1 is after the last. A
/// position past the other end is clamped. <see cref="Overwrite"/> replaces as many characters as it inserts.
/// </summary>
public sealed record InserterOptions(string Text, int Position, InserterOrigin Origin, bool Overwrite);

/// <summary>Inserts text at a position of the target's text.</summary>
[FilterPalette(FilterGroup.Formatting, "Inserter")]
public sealed record InserterFilter(FilterTarget Target, InserterOptions Options, StringApplyScope Scope) : StringFilter(Target, Scope)
{
    private Formatter _text = FormatStringCompiler.EmptyFormatter;

    public InserterFilter()
        : this(new FileNameTarget(), new InserterOptions("", 1, InserterOrigin.Beginning, Overwrite: false), StringApplyScope.Whole)
    {
    }

    public override string Type => "Inserter";

    protected override void _Setup() => _text = FormatStringCompiler.CompileOrFail(Options.Text);

    protected override string Transform(string text, RenameItem item)
    {
        string insert = _text(item);
        if (insert.Length == 0)
        {
            return text;
        }

        int steps = Math.Max(0, Options.Position - 1);
        int index = Options.Origin == InserterOrigin.End
            ? Math.Max(0, text.Length - Math.Min(steps, text.Length))
            : Math.Min(steps, text.Length);
        int keepFrom = Options.Overwrite ? Math.Min(text.Length, index + insert.Length) : index;
        return string.Concat(text.AsSpan(0, index), insert, text.AsSpan(keepFrom));
    }
}
