using Zenterel.Filters.Formatting.FormatString;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Formatting;

/// <summary>The format string whose expansion replaces the target's text.</summary>
public sealed record FormatterOptions(string Template);

/// <summary>Replaces the target's text with the expanded template; an empty template leaves it.</summary>
[FilterPalette(FilterGroup.Formatting, "Formatter")]
public sealed record FormatterFilter(FilterTarget Target, FormatterOptions Options, StringApplyScope Scope) : StringFilter(Target, Scope)
{
    private Formatter _template = FormatStringCompiler.EmptyFormatter;

    public FormatterFilter()
        : this(new FileNameTarget(), new FormatterOptions("<file-name>"), StringApplyScope.Whole)
    {
    }

    public override string Type => "Formatter";

    protected override void _Setup() => _template = FormatStringCompiler.CompileOrFail(Options.Template);

    protected override string Transform(string text, RenameItem item) =>
        string.IsNullOrEmpty(Options.Template) ? text : _template(item);
}
