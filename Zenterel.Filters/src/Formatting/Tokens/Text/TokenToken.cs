/*
 * Splits an expanded source format string on a literal separator and returns one part. The part
 * can be widened to all parts before and/or after it, rejoined with the same separator. Number and
 * separator are checked once at compile time, and the split happens per item.
 */
using Zenterel.Filters.Formatting.FormatString;

namespace Zenterel.Filters.Formatting.Tokens.Text;

/// <summary>
/// The n-th (1-based) part of a source format string split by a separator, optionally with all parts before
/// and/or after it: <c>token:number=2,separator=_,includePrevious=false,includeNext=false,source=&lt;file-name&gt;</c>.
/// "" when there is no such part.
/// </summary>
[FormatTokenInfo("Token", "Text", "One part of a value split by a separator", "token:number=1,separator=_,source=<file-name>")]
internal sealed class TokenToken : IFormatToken
{
    public IReadOnlyList<string> Names { get; } = ["token"];

    public Formatter Compile(string tokenArgs)
    {
        var options = FormatOptionsParsing.ParseNamed(tokenArgs, this, "number", "separator", "includePrevious", "includeNext", "source");
        int number = FormatOptionsParsing.GetInt(options, "number", 1, this);
        if (number < 1)
            throw new FormatStringException($"{FormatOptionsParsing.TokenDisplayName(this)}: number starts at 1.");
        string separator = FormatOptionsParsing.GetString(options, "separator", "_");
        if (separator.Length == 0)
            throw new FormatStringException($"{FormatOptionsParsing.TokenDisplayName(this)}: separator must not be empty.");
        bool previous = FormatOptionsParsing.GetBool(options, "includePrevious", false, this);
        bool next = FormatOptionsParsing.GetBool(options, "includeNext", false, this);
        Formatter source = FormatStringCompiler.Compile(FormatOptionsParsing.GetString(options, "source", "<file-name>"));
        return item =>
        {
            // Split keeps empty parts: 'a__b' on '_' gives three parts, so number 2 gives "". An
            // empty source yields a single empty part.
            string[] parts = (source(item) ?? string.Empty).Split(separator);
            if (number > parts.Length)
                return string.Empty;
            int first = previous ? 0 : number - 1;
            int last = next ? parts.Length - 1 : number - 1;
            // For 'a_b_c_d' with number=2 and includeNext=true, first is 1 and last is 3, giving
            // 'b_c_d'. With both flags the whole text comes back unchanged.
            return string.Join(separator, parts[first..(last + 1)]);
        };
    }
}
