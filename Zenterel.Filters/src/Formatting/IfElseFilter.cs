/*
 * Picks one of two compiled templates for each item using a compiled condition. _Setup compiles
 * the condition and both templates once, and Transform runs the test and the chosen formatter for
 * each item. Until _Setup has run, the test is false and both formatters are the empty ones.
 */
using Zenterel.Filters.Conditions;
using Zenterel.Filters.Formatting.FormatString;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Formatting;

/// <summary>When <see cref="Condition"/> holds, the target's text becomes <see cref="ThenTemplate"/>, otherwise
/// <see cref="ElseTemplate"/>; an empty template leaves the text unchanged.</summary>
public sealed record IfElseOptions(Condition Condition, string ThenTemplate, string ElseTemplate);

/// <summary>Chooses between two templates by a test on the item.</summary>
[FilterPalette(FilterGroup.Formatting, "If / Else")]
public sealed record IfElseFilter(FilterTarget Target, IfElseOptions Options, StringApplyScope Scope) : StringFilter(Target, Scope)
{
    /// <summary>
    /// This is the test before _Setup runs, and also the test when the options hold no condition,
    /// so the Else branch is taken.
    /// </summary>
    private Func<RenameItem, bool> _test = static _ => false;
    private Formatter _then = FormatStringCompiler.EmptyFormatter;
    private Formatter _else = FormatStringCompiler.EmptyFormatter;

    public IfElseFilter()
        : this(
            new FileNameTarget(),
            new IfElseOptions(new TextCondition("<file-extension>", TextConditionTest.Equal, "jpg", CaseSensitive: false), "Photo - <file-name>", ""),
            StringApplyScope.Whole)
    {
    }

    public override string Type => "IfElse";

    protected override void _Setup()
    {
        _test = Options.Condition?.Compile() ?? (static _ => false);
        _then = FormatStringCompiler.CompileOrLiteral(Options.ThenTemplate);
        _else = FormatStringCompiler.CompileOrLiteral(Options.ElseTemplate);
    }

    protected override string Transform(string text, RenameItem item)
    {
        bool met = _test(item);
        // The raw template, not the compiled formatter, decides whether the text is kept. A null
        // or empty template for the chosen branch returns the text unchanged. For example, a
        // failing condition with ElseTemplate "" leaves the name as it was.
        string template = (met ? Options.ThenTemplate : Options.ElseTemplate) ?? "";
        return template.Length == 0 ? text : (met ? _then : _else)(item);
    }
}
