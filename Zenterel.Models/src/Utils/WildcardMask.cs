using System.Text.RegularExpressions;

namespace Zenterel.Utils;

/// <summary>File-name style wildcard masks: <c>*</c> is any run of characters, <c>?</c> one character, the rest literal.</summary>
public static class WildcardMask
{
    /// <summary>The regular-expression body (not anchored) that matches what <paramref name="mask"/> matches.</summary>
    public static string ToPattern(string mask) =>
        Regex.Escape(mask).Replace(@"\*", ".*").Replace(@"\?", ".");

    /// <summary>
    /// One case-insensitive matcher for whole names against several masks (each may hold ';'-separated masks);
    /// "*.*" also takes names without a dot; null when there are none.
    /// </summary>
    public static Regex? ToRegex(IEnumerable<string> masks)
    {
        string[] parts = [.. masks
            .SelectMany(m => m.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            .Select(m => m == "*.*" ? ".*" : ToPattern(m))];
        return parts.Length == 0
            ? null
            : new Regex("^(?:" + string.Join('|', parts) + ")$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
    }

    /// <summary>The masks as the multi-line editor shows them: one mask per line.</summary>
    public static string FormatForEditor(IReadOnlyList<string> masks) => string.Join(Environment.NewLine, masks);

    /// <summary>The editor's text back to masks: lines (or ';'-separated parts), trimmed, blanks dropped.</summary>
    public static IReadOnlyList<string> ParseEditorText(string? text) =>
        (text ?? string.Empty).Split(['\r', '\n', ';'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
}
