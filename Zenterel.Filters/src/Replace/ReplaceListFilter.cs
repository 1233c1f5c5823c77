using System.Text.RegularExpressions;
using Zenterel.Filters.Formatting;
using Zenterel.Filters.Formatting.FormatString;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Replace;

/// <summary>One "search =&gt; replace" line of a Replace List; an empty replacement strips the match.</summary>
public sealed record ReplaceListEntry(string Search, string Replace);

/// <summary>The pairs, applied in order, and how their search texts match.</summary>
public sealed record ReplaceListOptions(IReadOnlyList<ReplaceListEntry> Entries, ReplacerMatchOptions Match);

/// <summary>Applies each search/replace pair in turn, each to the result of the one before.</summary>
[FilterPalette(FilterGroup.Replace, "Replace List")]
public sealed record ReplaceListFilter(FilterTarget Target, ReplaceListOptions Options, StringApplyScope Scope) : StringFilter(Target, Scope)
{
    private (Regex? Regex, string? PatternError, Formatter Replacement)[] _steps = [];

    public ReplaceListFilter()
        : this(new FileNameTarget(), new ReplaceListOptions([], ReplacerMatchOptions.ForReplaceList), StringApplyScope.Whole)
    {
    }

    public override string Type => "ReplaceList";

    protected override void _Setup() =>
        _steps = [.. (Options.Entries ?? []).Where(entry => !string.IsNullOrEmpty(entry.Search))
            .Select(entry =>
            {
                (Regex? regex, string? error) = Options.Match.TryToRegex(entry.Search);
                return (regex, error, FormatStringCompiler.CompileOrFail(entry.Replace));
            })];

    protected override string Transform(string text, RenameItem item)
    {
        foreach ((Regex? regex, string? error, Formatter replacement) in _steps)
        {
            text = Options.Match.Replace(regex ?? throw new ArgumentException(error), text, replacement(item));
        }

        return text;
    }
}
