/*
 * Extracts the characters between two 1-based, inclusive positions of an expanded source format
 * string. The positions, anchors and source are checked and compiled once. Per item, each anchor
 * turns its position into a 0-based index counted from the start or the end, and the range is
 * clamped to the text before slicing.
 */
using Zenterel.Filters.Formatting.FormatString;

namespace Zenterel.Filters.Formatting.Tokens.Text;

/// <summary>
/// Part of a source format string by 1-based positions, both inclusive, each counted from the left or the right:
/// <c>substr:from=1,fromAnchor=left,to=3,toAnchor=left,source=&lt;file-name&gt;</c>. Positions past the text are clamped.
/// </summary>
[FormatTokenInfo("Substring", "Text", "Characters between two positions of a value", "substr:from=1,fromAnchor=left,to=3,toAnchor=left,source=<file-name>")]
internal sealed class SubstrToken : IFormatToken
{
    public IReadOnlyList<string> Names { get; } = ["substr"];

    public Formatter Compile(string tokenArgs)
    {
        var options = FormatOptionsParsing.ParseNamed(tokenArgs, this, "from", "fromAnchor", "to", "toAnchor", "source");
        int from = FormatOptionsParsing.GetInt(options, "from", 1, this);
        int to = FormatOptionsParsing.GetInt(options, "to", 1, this);
        if (from < 1 || to < 1)
            throw new FormatStringException($"{FormatOptionsParsing.TokenDisplayName(this)}: positions start at 1.");
        bool fromRight = _IsRight(options, "fromAnchor");
        bool toRight = _IsRight(options, "toAnchor");
        Formatter source = FormatStringCompiler.Compile(FormatOptionsParsing.GetString(options, "source", "<file-name>"));
        return item =>
        {
            string text = source(item) ?? string.Empty;
            // From the left, position 1 is index 0. From the right, position 1 is the last
            // character: for 'abcdef', from=2 right gives start 4.
            int start = fromRight ? text.Length - from : from - 1;
            int end = toRight ? text.Length - to : to - 1;
            start = Math.Max(0, start);
            end = Math.Min(text.Length - 1, end);
            // After clamping, an inverted range gives "". For 'abc' with from=5,to=7 from the
            // left, start is 4 and end becomes 2, so the result is empty; empty text always gives
            // "".
            return end < start ? string.Empty : text[start..(end + 1)];
        };
    }

    /// <summary>
    /// Anchors are compared case-insensitively, and anything other than left or right throws at
    /// compile time.
    /// </summary>
    private bool _IsRight(Dictionary<string, string> options, string key) =>
        FormatOptionsParsing.GetString(options, key, "left").ToLowerInvariant() switch
        {
            "left" => false,
            "right" => true,
            var other => throw new FormatStringException($"{FormatOptionsParsing.TokenDisplayName(this)}: {key} must be left or right (got '{other}')."),
        };
}
