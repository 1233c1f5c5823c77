using System.Globalization;
using Zenterel.Filters.Formatting.FormatString;

namespace Zenterel.Filters.Formatting.Tokens;

/// <summary>
/// The pad-width argument of track-number tokens (<c>&lt;xiph-track-number:2&gt;</c>, the TrackPad editor): the
/// leading number of the value ("3" or "3/12") is zero-padded to the width. Blank or 0 leaves the value as read.
/// </summary>
internal static class TrackNumberPad
{
    internal static Formatter Compile(IFormatToken token, Formatter inner, string tokenArgs)
    {
        ArgumentNullException.ThrowIfNull(inner);
        if (string.IsNullOrWhiteSpace(tokenArgs))
            return inner;
        int width = FormatOptionsParsing.ParseInt(tokenArgs, "the pad width", token);
        if (width is < 0 or > 100)
            throw new FormatStringException($"{FormatOptionsParsing.TokenDisplayName(token)}: pad width must be 0-100 (got {width}).");
        if (width == 0)
            return inner;
        return item => Pad(inner(item) ?? string.Empty, width);
    }

    internal static string Pad(string value, int width)
    {
        string text = value.Trim();
        int digits = 0;
        while (digits < text.Length && char.IsAsciiDigit(text[digits]))
            digits++;
        if (digits == 0)
            return value;
        long number = long.Parse(text[..digits], CultureInfo.InvariantCulture);
        return number.ToString(CultureInfo.InvariantCulture).PadLeft(width, '0') + text[digits..];
    }
}
