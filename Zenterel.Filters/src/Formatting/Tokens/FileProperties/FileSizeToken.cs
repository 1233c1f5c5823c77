/*
 * Compiles a file-size token. Compile validates the unit and the decimals and builds a numeric
 * format string once. The formatter then divides the preview length by a power of 1024 and, only
 * in auto mode, appends the unit label. Because auto chooses its power per item, different files
 * in one run can get different units.
 */
using System.Globalization;
using Zenterel.Filters.Formatting.FormatString;

namespace Zenterel.Filters.Formatting.Tokens.FileProperties;

/// <summary>
/// File size: <c>file-size:unit=auto|bytes|kb|mb|gb,decimals=0-6</c> (1 KB = 1024 bytes). A fixed unit gives the
/// number alone; <c>auto</c> picks the largest unit the size reaches and appends it ("1.5 MB").
/// </summary>
[FormatTokenInfo("File Size", "File Properties", "File size in bytes, KB, MB or GB", "file-size:unit=auto,decimals=1")]
internal sealed class FileSizeToken : IFormatToken
{
    /// <summary>
    /// Indexed by the power of 1024, so powers 0 to 3 map to B, KB, MB and GB.
    /// </summary>
    private static readonly string[] _unitLabels = ["B", "KB", "MB", "GB"];

    public IReadOnlyList<string> Names { get; } = ["file-size"];

    public Formatter Compile(string tokenArgs)
    {
        var options = FormatOptionsParsing.ParseNamed(tokenArgs, this, "unit", "decimals");
        string unitText = FormatOptionsParsing.GetString(options, "unit", nameof(FileSizeFormatUnitKind.Auto));
        if (!Enum.TryParse(unitText, ignoreCase: true, out FileSizeFormatUnitKind unit) || !Enum.IsDefined(unit))
            throw new FormatStringException($"{FormatOptionsParsing.TokenDisplayName(this)}: unit must be auto, bytes, kb, mb or gb (got '{unitText}').");
        // A missing or empty decimals value gives 0.
        int decimals = FormatOptionsParsing.GetInt(options, "decimals", 0, this);
        if (decimals is < 0 or > 6)
            throw new FormatStringException($"{FormatOptionsParsing.TokenDisplayName(this)}: decimals must be 0-6 (got {decimals}).");
        // For example, decimals=1 gives "F1".
        string numberFormat = "F" + decimals.ToString(CultureInfo.InvariantCulture);

        return item =>
        {
            long bytes = item.Preview.Length;
            // Auto picks the largest power the size reaches. For example, 1,572,864 bytes is at
            // least 1<<20 but below 1<<30, so the power is 2. With decimals=1 that becomes "1.5
            // MB".
            int power = unit switch
            {
                FileSizeFormatUnitKind.Bytes => 0,
                FileSizeFormatUnitKind.Kb => 1,
                FileSizeFormatUnitKind.Mb => 2,
                FileSizeFormatUnitKind.Gb => 3,
                _ => bytes >= 1L << 30 ? 3 : bytes >= 1L << 20 ? 2 : bytes >= 1L << 10 ? 1 : 0,
            };
            // Whole bytes always use F0, whatever decimals says. The invariant culture keeps '.'
            // as the decimal separator.
            string number = (bytes / Math.Pow(1024, power)).ToString(power == 0 ? "F0" : numberFormat, CultureInfo.InvariantCulture);
            // Only auto appends the label. A fixed unit yields the bare number.
            return unit == FileSizeFormatUnitKind.Auto ? $"{number} {_unitLabels[power]}" : number;
        };
    }
}
