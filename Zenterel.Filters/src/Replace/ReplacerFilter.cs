/*
 * Find-and-replace filter: setup turns the search into a regex and the replacement into a
 * formatter once, then each item's transform runs the replacement over the scoped text.
 */
using System.Text.RegularExpressions;
using Zenterel.Filters.Formatting;
using Zenterel.Filters.Formatting.FormatString;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Replace;

/// <summary>Find <see cref="Search"/> and put <see cref="Replace"/> (a format string) in its place.</summary>
public sealed record ReplacerOptions(string Search, string Replace, ReplacerMatchOptions Match);

/// <summary>Find and replace in the target's text; an empty search leaves the text unchanged.</summary>
[FilterPalette(FilterGroup.Replace, "Replacer")]
public sealed record ReplacerFilter(FilterTarget Target, ReplacerOptions Options, StringApplyScope Scope) : StringFilter(Target, Scope)
{
    private Regex? _regex;
    /// <summary>
    /// Keeps a pattern's parse error so it is raised for each item instead of failing setup.
    /// </summary>
    private string? _patternError;
    private Formatter _replacement = FormatStringCompiler.EmptyFormatter;

    public ReplacerFilter()
        : this(new FileNameTarget(), new ReplacerOptions("", "", ReplacerMatchOptions.ForReplacer), StringApplyScope.Whole)
    {
    }

    public override string Type => "Replacer";

    /// <summary>
    /// An empty search leaves both regex and error null, so Transform returns the text unchanged.
    /// </summary>
    protected override void _Setup()
    {
        (_regex, _patternError) = string.IsNullOrEmpty(Options.Search) ? (null, null) : Options.Match.TryToRegex(Options.Search);
        // The formatter is evaluated per item in Transform, so the inserted text can differ from
        // file to file.
        _replacement = FormatStringCompiler.CompileOrLiteral(Options.Replace);
    }

    /// <summary>
    /// The error check comes first, so a bad pattern throws on every item even though no regex
    /// exists.
    /// </summary>
    protected override string Transform(string text, RenameItem item) =>
        _patternError is not null ? throw new ArgumentException(_patternError)
        : _regex is null ? text : Options.Match.Replace(_regex, text, _replacement(item));
}
