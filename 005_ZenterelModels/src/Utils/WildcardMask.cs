using System.Text.RegularExpressions;

namespace Zenterel.Utils;

/// <summary>File-name style wildcard masks: <c>*</c> is any run of characters, <c>?</c> one character, the rest literal.</summary>
public static class WildcardMask
{
    /// <summary>The regular-expression body (not anchored) that matches what <paramref name="mask"/> matches.</summary>
    public static string ToPattern(string mask) =>
        Regex.Escape(mask).Replace(@"\*", ".*").Replace(@"\?", ".");

    /// <summary>The masks as the multi-line editor shows them: one mask per line.</summary>
    public static string FormatForEditor(IReadOnlyList<string> masks) => string.Join(Environment.NewLine, masks);
}
