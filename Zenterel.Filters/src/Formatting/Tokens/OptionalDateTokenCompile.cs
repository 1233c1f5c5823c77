/*
 * Builds a Formatter for date tokens whose value may be missing, using the token argument as the
 * date format.
 */
using Zenterel.Filters.Formatting;
using Zenterel.Models.Media;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Formatting.Tokens;

internal static class OptionalDateTokenCompile
{
    internal static Formatter Compile(string tokenArgs, Func<RenameItem, DateTime?> readDate)
    {
        ArgumentNullException.ThrowIfNull(readDate);
        // Blank arguments fall back to the default format, and other text is trimmed first, so "
        // yyyy " becomes "yyyy".
        var format = string.IsNullOrWhiteSpace(tokenArgs) ? "yyyy-MM-dd HH:mm:ss" : tokenArgs.Trim();
        return item => DateTimeValueDisplay.FormatToken(readDate(item), format);
    }
}
