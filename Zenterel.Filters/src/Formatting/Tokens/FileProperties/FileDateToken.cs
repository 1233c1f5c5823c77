/*
 * Compiles a file-date token into a formatter that picks one of the preview's three timestamps and
 * formats it with DateTimeValueDisplay.FormatToken. Options are parsed and validated once in
 * Compile, so a bad kind fails there rather than per item.
 */
using Zenterel.Filters.Formatting.FormatString;
using Zenterel.Models.Media;

namespace Zenterel.Filters.Formatting.Tokens.FileProperties;

/// <summary>
/// A file timestamp of the preview (so a Date/Time Setter earlier in the chain shows):
/// <c>file-date:kind=modified|creation|access,format=yyyy-MM-dd</c>.
/// </summary>
[FormatTokenInfo("File Date", "File Properties", "File modified, creation or access date in a .NET date format", "file-date:kind=modified,format=yyyy-MM-dd")]
internal sealed class FileDateToken : IFormatToken
{
    public IReadOnlyList<string> Names { get; } = ["file-date"];

    public Formatter Compile(string tokenArgs)
    {
        var options = FormatOptionsParsing.ParseNamed(tokenArgs, this, "kind", "format");
        string kindText = FormatOptionsParsing.GetString(options, "kind", nameof(TimestampField.Modified));
        // Enum.TryParse also accepts numeric text, which can parse to an undefined value.
        // IsDefined rejects those values, so the error is thrown instead.
        if (!Enum.TryParse(kindText, ignoreCase: true, out TimestampField kind) || !Enum.IsDefined(kind))
            throw new FormatStringException($"{FormatOptionsParsing.TokenDisplayName(this)}: kind must be modified, creation or access (got '{kindText}').");
        string format = FormatOptionsParsing.GetString(options, "format", string.Empty);
        // An empty format, whether missing or written as "format=", falls back to yyyy-MM-dd.
        if (format.Length == 0)
            format = "yyyy-MM-dd";
        // Any kind other than Creation or Access reads LastWriteTime, and that covers Modified.
        return item => DateTimeValueDisplay.FormatToken(kind switch
        {
            TimestampField.Creation => item.Preview.CreationTime,
            TimestampField.Access => item.Preview.LastAccessTime,
            _ => item.Preview.LastWriteTime,
        }, format);
    }
}
