/*
 * Compiles the random-char token. The low and high options are parsed once and each must be
 * exactly one character. The returned formatter ignores the item and draws a fresh character from
 * that inclusive range on every call.
 */
using Zenterel.Filters.Formatting.FormatString;

namespace Zenterel.Filters.Formatting.Tokens.Generators;

/// <summary>One random character between <c>low</c> and <c>high</c> inclusive: <c>random-char:low=a,high=z</c> (default 0-9).</summary>
[FormatTokenInfo("Random Character", "General", "A random character from a range (digits, letters, symbols)", "random-char:low=0,high=9")]
internal sealed class RandomCharToken : IFormatToken
{
    public IReadOnlyList<string> Names { get; } = ["random-char"];

    public Formatter Compile(string tokenArgs)
    {
        var options = FormatOptionsParsing.ParseNamed(tokenArgs, this, "low", "high");
        char low = _Char(options, "low", '0');
        char high = _Char(options, "high", '9');
        if (high < low)
            throw new FormatStringException($"{FormatOptionsParsing.TokenDisplayName(this)}: high '{high}' is below low '{low}'.");
        // Random.Shared.Next excludes its upper bound, so high + 1 makes high reachable:
        // low=a,high=c draws from a, b or c, and equal bounds always give that one character.
        return _ => ((char)Random.Shared.Next(low, high + 1)).ToString();
    }

    /// <summary>
    /// A missing key uses the fallback character. An empty value or a longer one such as 'ab'
    /// throws at compile time, before any item is formatted.
    /// </summary>
    private char _Char(Dictionary<string, string> options, string key, char fallback)
    {
        string text = FormatOptionsParsing.GetString(options, key, fallback.ToString());
        if (text.Length != 1)
            throw new FormatStringException($"{FormatOptionsParsing.TokenDisplayName(this)}: {key} must be one character (got '{text}').");
        return text[0];
    }
}
