using System.Text.RegularExpressions;
using Zenterel.Utils;

namespace Zenterel.Filters.Replace;

/// <summary>
/// How the Replacer and Replace List find their search text: literally, as a wildcard mask (<c>*</c>, <c>?</c>) or
/// as a regular expression; with or without case; every match or only the first; anywhere or only as a whole word
/// (no letter or digit on either side).
/// </summary>
public sealed record ReplacerMatchOptions(ReplacerMode Mode, bool CaseSensitive, bool ReplaceAll, bool WholeWord)
{
    public static ReplacerMatchOptions ForReplacer { get; } = new(ReplacerMode.Literal, CaseSensitive: false, ReplaceAll: true, WholeWord: false);

    public static ReplacerMatchOptions ForReplaceList { get; } = new(ReplacerMode.Literal, CaseSensitive: true, ReplaceAll: true, WholeWord: false);

    /// <summary>
    /// The regex that finds <paramref name="search"/> under these options, or (for a pattern that does not parse) the
    /// message to report on each item, so a half-typed regular expression does not stop the whole preview.
    /// </summary>
    internal (Regex? Regex, string? Error) TryToRegex(string search)
    {
        string pattern = Mode switch
        {
            ReplacerMode.Regex => search,
            ReplacerMode.Wildcard => WildcardMask.ToPattern(search),
            _ => Regex.Escape(search),
        };
        if (WholeWord)
        {
            pattern = @"(?<![\p{L}\p{N}])(?:" + pattern + @")(?![\p{L}\p{N}])";
        }

        try
        {
            return (new Regex(pattern, RegexOptions.CultureInvariant | (CaseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase)), null);
        }
        catch (ArgumentException error)
        {
            return (null, $"Search pattern '{search}': {error.Message}");
        }
    }

    /// <summary>
    /// <paramref name="text"/> with the matches of <paramref name="regex"/> replaced by <paramref name="replacement"/>;
    /// in Regex mode the replacement may name groups (<c>$1</c>, <c>${name}</c>), otherwise it is taken literally.
    /// </summary>
    internal string Replace(Regex regex, string text, string replacement) =>
        regex.Replace(text, match => Mode == ReplacerMode.Regex ? match.Result(replacement) : replacement, ReplaceAll ? -1 : 1);
}
