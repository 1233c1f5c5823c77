/*
 * Converts Image Tag field values to and from culture-invariant text: Date Taken, Rating, bounded
 * whole numbers and exact camera rationals. Each Format method turns an unset value into an empty
 * string. Each Parse method trims its input, maps empty text back to null, and throws
 * ArgumentException with a message built from the field label when the text cannot be read.
 * ExifCameraNumberStyle decides the unit suffix or prefix that is added for table display and
 * stripped from client input. The None style is rejected wherever a style is required. Decimal
 * input to a rational field is approximated by a bounded denominator search and then reduced to
 * lowest terms.
 */
#nullable enable

using System.Globalization;
using Zenterel.Models.Media;

namespace Zenterel.Models.Tags.Image;

/// <summary>
/// Culture-invariant text forms for Image Tag field values (storage, not UI presentation).
/// </summary>
public static class ImageTagFieldText
{
    /// <summary>ISO 8601 sortable date-time used in Image Tag text storage.</summary>
    public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

    /// <summary>Formats Date Taken for Image Tag text storage (empty when unset).</summary>
    /// <param name="value">Date Taken value.</param>
    /// <returns>ISO date-time text, or empty when unset.</returns>
    public static string FormatDateTaken(DateTime? value)
    {
        // A set value is written with its clock digits as stored. Marking the kind Unspecified
        // shifts nothing, and the format has no zone specifier, so no time-zone conversion happens
        // and the output matches the first entry of _DateTimeExactFormats when parsed back.
        if (value is not null)
        {
            return DateTime.SpecifyKind(value.Value, DateTimeKind.Unspecified)
                .ToString(DateTimeFormat, CultureInfo.InvariantCulture);
        }
        return string.Empty;
    }

    /// <summary>Parses Date Taken text from Image Tag storage or editor input (empty when unset).</summary>
    /// <param name="value">Stored or client date text.</param>
    /// <param name="fieldLabel">Label used in error messages (defaults to Date Taken).</param>
    /// <returns>Parsed unspecified-kind value, or <see langword="null" /> when unset.</returns>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="value" /> is <see langword="null" />.
    /// </exception>
    public static DateTime? ParseDateTaken(string value, string fieldLabel = "Date Taken")
    {
        ArgumentNullException.ThrowIfNull(value);
        // The label must not be blank because it starts every error message.
        ArgumentException.ThrowIfNullOrWhiteSpace(fieldLabel);

        var trimmed = value.Trim();

        // Whitespace-only input trims to empty and means unset, so clearing is never an error.
        if (trimmed.Length == 0)
        {
            return null;
        }

        // The first pass tries exact invariant layouts, including the storage form written by
        // FormatDateTaken, so stored values round-trip here before any looser parsing.
        if (DateTime.TryParseExact(
            trimmed,
            _DateTimeExactFormats,
            CultureInfo.InvariantCulture,
            DateTimeStyles.None,
            out var parsed))
        {
            return DateTime.SpecifyKind(parsed, DateTimeKind.Unspecified);
        }

        // Looser ISO 8601 parsing is tried only when the text is at least ten characters long,
        // starts with a digit and contains a hyphen. Other text skips the invariant parser and
        // goes on to the current-culture step.
        var looksIso = trimmed.Length >= 10
            && char.IsAsciiDigit(trimmed[0])
            && trimmed.Contains('-', StringComparison.Ordinal);

        // RoundtripKind lets zone designators set the parsed kind. SpecifyKind below then relabels
        // the result as Unspecified without changing its clock value.
        if (looksIso
            && DateTime.TryParse(
                trimmed,
                CultureInfo.InvariantCulture,
                DateTimeStyles.AllowLeadingWhite
                | DateTimeStyles.AllowTrailingWhite
                | DateTimeStyles.AllowInnerWhite
                | DateTimeStyles.RoundtripKind,
                out var isoParsed))
        {
            return DateTime.SpecifyKind(isoParsed, DateTimeKind.Unspecified);
        }

        // The last pass uses the current culture's general date and long time pattern ("G"), so
        // its result depends on the culture of the running thread.
        if (DateTime.TryParseExact(
            trimmed,
            "G",
            CultureInfo.CurrentCulture,
            DateTimeStyles.None,
            out var windowsParsed))
        {
            return DateTime.SpecifyKind(windowsParsed, DateTimeKind.Unspecified);
        }

        // All three passes failed. The message lists the accepted forms and echoes the trimmed
        // input.
        throw new ArgumentException(
            _DateTakenInvalidMessage(fieldLabel, trimmed),
            nameof(value));
    }

    /// <summary>Builds error text for an unparseable Date Taken value.</summary>
    private static string _DateTakenInvalidMessage(string fieldLabel, string trimmed)
    {
        // The Windows-format hint is produced by formatting a fixed sample value, so it shows
        // whatever DateTimeValueDisplay.FormatColumn produces.
        var windowsExample = DateTimeValueDisplay.FormatColumn(_WindowsDateExample);
        return $"{fieldLabel} must be {DateTimeFormat}, ISO 8601, or the Windows date format ({windowsExample}), got '{trimmed}'.";
    }

    /// <summary>Formats Rating for Image Tag text storage (empty when “Not Rated”).</summary>
    /// <param name="value">Rating value (1–5 when rated, <c>0</c> or <see langword="null" /> when unrated).</param>
    /// <returns>Decimal text, or empty when unrated.</returns>
    public static string FormatRating(int? value)
    {
        // Zero and null both mean not rated and give empty text; any other value is written as
        // invariant digits.
        if (value is not null and not 0)
        {
            return value.Value.ToString(CultureInfo.InvariantCulture);
        }
        return string.Empty;
    }

    /// <summary>Parses Rating from Image Tag storage or editor input (empty or <c>0</c> when unrated).</summary>
    /// <param name="value">Stored or client text.</param>
    /// <returns>1–5, or <see langword="null" /> when unrated.</returns>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="value" /> is <see langword="null" />.
    /// </exception>
    /// <exception cref="ArgumentException">
    /// Text is not empty, <c>0</c>, or a whole number from 1 to 5.
    /// </exception>
    public static int? ParseRating(string value)
    {
        ArgumentNullException.ThrowIfNull(value);

        var trimmed = value.Trim();

        // Empty text and the literal "0" both mean unrated, matching what FormatRating writes for
        // null and 0.
        if (trimmed.Length == 0 || trimmed == "0")
        {
            return null;
        }

        // Only these exact one-character strings are accepted, so forms such as "05", "+3" or
        // "3.0" are rejected. int.Parse cannot fail on them.
        if (trimmed is "1" or "2" or "3" or "4" or "5")
        {
            return int.Parse(trimmed, CultureInfo.InvariantCulture);
        }

        throw new ArgumentException(
            $"Rating must be empty, 0, or 1-5, got '{trimmed}'.",
            nameof(value));
    }

    /// <summary>Formats a whole number for Image Tag storage (empty when unset).</summary>
    public static string FormatInteger(int? value)
    {
        if (value is not null)
        {
            return value.Value.ToString(CultureInfo.InvariantCulture);
        }
        return string.Empty;
    }

    /// <summary>Parses a whole number for Image Tag storage (empty when unset).</summary>
    /// <exception cref="ArgumentException">Invalid whole number or out of range.</exception>
    public static int? ParseInteger(string value, string fieldLabel, int min, int max)
    {
        ArgumentNullException.ThrowIfNull(value);
        ArgumentException.ThrowIfNullOrWhiteSpace(fieldLabel);

        var trimmed = value.Trim();

        if (trimmed.Length == 0)
        {
            return null;
        }

        // NumberStyles.None accepts digits only, with no sign, separators or inner spaces. Text
        // that overflows int fails TryParse and gets the same message as an out-of-range value.
        // The bounds are inclusive: min 1 and max 5 accept both 1 and 5.
        if (int.TryParse(trimmed, NumberStyles.None, CultureInfo.InvariantCulture, out var parsed)
            && parsed >= min
            && parsed <= max)
        {
            return parsed;
        }

        throw new ArgumentException(
            $"{fieldLabel} must be a whole number from {min} to {max}, got '{trimmed}'.",
            nameof(value));
    }

    /// <summary>Formats a whole number for table display (optional unit).</summary>
    public static string FormatIntegerColumn(int? value, ExifCameraNumberStyle style)
    {
        // For example, 35 with Millimetres gives "35 mm". Unset values and other styles return
        // FormatInteger's text unchanged.
        var text = FormatInteger(value);

        if (text.Length == 0)
        {
            return text;
        }

        if (style != ExifCameraNumberStyle.Millimetres)
        {
            return text;
        }

        return $"{text} mm";
    }

    /// <summary>Parses a whole number, accepting an optional unit suffix on client input.</summary>
    public static int? ParseInteger(string value, string fieldLabel, int min, int max, ExifCameraNumberStyle style)
    {
        ArgumentNullException.ThrowIfNull(value);
        ArgumentException.ThrowIfNullOrWhiteSpace(fieldLabel);

        // Only Millimetres has a unit to strip; every other style, including None, is parsed as a
        // bare number.
        if (style != ExifCameraNumberStyle.Millimetres)
        {
            return ParseInteger(value, fieldLabel, min, max);
        }

        var trimmed = value.Trim();

        if (trimmed.Length == 0)
        {
            return null;
        }

        // The unit is stripped without regard to case, so "50mm", "50 MM" and "50 mm" all become
        // "50".
        var stripped = _StripSuffix(trimmed, "mm");

        // Input that was only the unit, such as "mm", would trim to empty and be read as unset by
        // the inner ParseInteger, so it is rejected here instead.
        if (stripped.Length == 0)
        {
            throw new ArgumentException(
                $"{fieldLabel} must be a whole number from {min} to {max}, got '{trimmed}'.",
                nameof(value));
        }

        // The digits and the range are still checked on the stripped text, so "abc mm" fails
        // there.
        return ParseInteger(stripped, fieldLabel, min, max);
    }

    /// <summary>Formats an exact camera rational for Image Tag storage (empty when unset).</summary>
    public static string FormatRational(ExifRational? value)
    {
        if (value is null)
        {
            return string.Empty;
        }

        var rational = value.Value;

        // Whole values print without a denominator: 8/1 gives "8" and 1/60 gives "1/60". The
        // fraction is written as stored, without reducing.
        if (rational.Denominator != 1)
        {
            return string.Create(
                CultureInfo.InvariantCulture,
                $"{rational.Numerator}/{rational.Denominator}");
        }

        return rational.Numerator.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>Formats a camera rational for table display (per-style conventions).</summary>
    public static string FormatRationalColumn(ExifRational? value, ExifCameraNumberStyle style)
    {
        if (value is null)
        {
            return string.Empty;
        }

        var rational = value.Value;

        // Exposure and Millimetres append a unit to FormatRational's text, for example "1/60 sec".
        // F-numbers use their own decimal form.
        switch (style)
        {
            case ExifCameraNumberStyle.Exposure:
                return $"{FormatRational(rational)} sec";
            case ExifCameraNumberStyle.FNumber:
                return _FormatFNumberColumn(rational);
            case ExifCameraNumberStyle.Millimetres:
                return $"{FormatRational(rational)} mm";
            // None has no display convention and is rejected in the same way as an unrecognized
            // value.
            case ExifCameraNumberStyle.None:
                throw _UnknownCameraNumberStyle(style);
            default:
                throw _UnknownCameraNumberStyle(style);
        }
    }

    /// <summary>Parses a positive exact camera rational from client input or storage.</summary>
    /// <exception cref="ArgumentException">Invalid or empty-after-normalization value.</exception>
    public static ExifRational? ParseRational(string value, string fieldLabel, ExifCameraNumberStyle style)
    {
        ArgumentNullException.ThrowIfNull(value);
        ArgumentException.ThrowIfNullOrWhiteSpace(fieldLabel);

        var trimmed = value.Trim();

        if (trimmed.Length == 0)
        {
            return null;
        }

        // The style's decoration is removed first, so "1/60 sec", "f/8" and "50 mm" become "1/60",
        // "8" and "50".
        var core = _StripRationalDecoration(trimmed, style);

        // Decoration alone, such as "f/", leaves an empty core and is rejected rather than read as
        // unset.
        if (core.Length == 0 || !_TryParsePositiveRational(core, out var parsed))
        {
            throw new ArgumentException(
                _RationalInvalidMessage(fieldLabel, style, trimmed),
                nameof(value));
        }

        return parsed;
    }

    /// <summary>Formats an F-number for table display (<c>f/8.0</c> when exact, short decimal otherwise).</summary>
    private static string _FormatFNumberColumn(ExifRational rational)
    {
        // For example, 8/1 gives "f/8.0" and 14/5 (2.8) gives "f/2.8". Only one decimal place is
        // shown, so 7/3 gives "f/2.3".
        if (rational.Denominator == 1)
        {
            return string.Create(
                CultureInfo.InvariantCulture,
                $"f/{rational.Numerator}.0");
        }

        var display = (double)rational.Numerator / rational.Denominator;

        return string.Create(
            CultureInfo.InvariantCulture,
            $"f/{display:0.0}");
    }

    /// <summary>Example input hint for a rational field (bare number, fraction, or styled text).</summary>
    private static string _RationalHint(ExifCameraNumberStyle style)
    {
        switch (style)
        {
            case ExifCameraNumberStyle.Exposure:
                return "1/60 or 1/60 sec";
            case ExifCameraNumberStyle.FNumber:
                return "f/8 or 8";
            case ExifCameraNumberStyle.Millimetres:
                return "50 or 50 mm";
            case ExifCameraNumberStyle.None:
                throw _UnknownCameraNumberStyle(style);
            default:
                throw _UnknownCameraNumberStyle(style);
        }
    }

    /// <summary>Validation message; notes extra text when a valid number comes first.</summary>
    private static string _RationalInvalidMessage(
        string fieldLabel,
        ExifCameraNumberStyle style,
        string trimmed)
    {
        var hint = "a positive number or fraction such as " + _RationalHint(style);
        // When the first whitespace-separated token on its own is a valid number for the style,
        // the message points at the trailing text. For example, "8 apples" in an F-number field
        // reports extra text after 8.
        var firstToken = _FirstToken(trimmed);
        if (firstToken.Length > 0 && firstToken.Length < trimmed.Length)
        {
            if (_TryParsePositiveRational(_StripRationalDecoration(firstToken, style), out _))
            {
                return $"{fieldLabel} has extra text after {firstToken}. Use {hint}, got '{trimmed}'.";
            }
        }

        return $"{fieldLabel} must be {hint}, got '{trimmed}'.";
    }

    /// <summary>Text before the first space, or the whole string when none.</summary>
    private static string _FirstToken(string trimmed)
    {
        var i = 0;
        // The scan stops at the first whitespace character. For input with no whitespace it
        // returns the whole string, which the caller's length test then excludes.
        while (i < trimmed.Length && !char.IsWhiteSpace(trimmed[i]))
        {
            i++;
        }

        return trimmed[..i];
    }

    /// <summary>
    /// At most one decoration is stripped for each style: the exposure unit, a leading "f/", or a
    /// trailing "mm". Matching ignores case.
    /// </summary>
    private static string _StripRationalDecoration(string trimmed, ExifCameraNumberStyle style)
    {
        switch (style)
        {
            case ExifCameraNumberStyle.Exposure:
                return _StripExposureUnit(trimmed);
            case ExifCameraNumberStyle.FNumber:
                return _StripPrefix(trimmed, "f/");
            case ExifCameraNumberStyle.Millimetres:
                return _StripSuffix(trimmed, "mm");
            case ExifCameraNumberStyle.None:
                throw _UnknownCameraNumberStyle(style);
            default:
                throw _UnknownCameraNumberStyle(style);
        }
    }

    /// <summary>
    /// The order matters because matching stops at the first suffix that fits. If "s" came first,
    /// "1/60 seconds" would lose only its last letter and leave "1/60 second", which does not
    /// parse.
    /// </summary>
    private static readonly string[] _ExposureUnitSuffixes =
    [
        "seconds",
        "second",
        "sec",
        "s",
    ];

    /// <summary>
    /// A match is detected by the change in length, and the text is returned with the first
    /// matching suffix removed.
    /// </summary>
    private static string _StripExposureUnit(string trimmed)
    {
        foreach (var suffix in _ExposureUnitSuffixes)
        {
            var stripped = _StripSuffix(trimmed, suffix);

            if (stripped.Length != trimmed.Length)
            {
                return stripped;
            }
        }

        return trimmed;
    }

    /// <summary>
    /// This builds the exception without throwing it, so each switch can use it in its own throw
    /// statement.
    /// </summary>
    private static ArgumentOutOfRangeException _UnknownCameraNumberStyle(ExifCameraNumberStyle style)
    {
        return new ArgumentOutOfRangeException(
            nameof(style),
            style,
            "Unrecognized camera number style.");
    }

    /// <summary>
    /// Trailing whitespace is trimmed after the suffix is removed, so a space between the value and
    /// its unit is allowed.
    /// </summary>
    private static string _StripSuffix(string trimmed, string suffix)
    {
        if (trimmed.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
        {
            return trimmed[..^suffix.Length].TrimEnd();
        }

        return trimmed;
    }

    /// <summary>
    /// Leading whitespace is trimmed after the prefix is removed, so "f/ 8" parses as 8.
    /// </summary>
    private static string _StripPrefix(string trimmed, string prefix)
    {
        if (trimmed.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
        {
            return trimmed[prefix.Length..].TrimStart();
        }

        return trimmed;
    }

    private static bool _TryParsePositiveRational(string core, out ExifRational parsed)
    {
        parsed = default;

        // Text containing a slash takes the fraction path; all other text goes through decimal
        // parsing.
        var slash = core.IndexOf('/', StringComparison.Ordinal);

        if (slash >= 0)
        {
            var leftText = core[..slash];
            var rightText = core[(slash + 1)..];

            // Both sides must be plain unsigned digits and non-zero, so "0/5", "3/0", "-1/2" and
            // "1/2/3" (right side "2/3") all fail. A valid pair is stored reduced, so "2/4"
            // becomes 1/2.
            if (uint.TryParse(leftText, NumberStyles.None, CultureInfo.InvariantCulture, out var numerator)
                && uint.TryParse(rightText, NumberStyles.None, CultureInfo.InvariantCulture, out var denominator)
                && numerator > 0
                && denominator > 0)
            {
                parsed = _Reduce(numerator, denominator);
                return true;
            }

            return false;
        }

        // AllowDecimalPoint permits only digits and one decimal point, with no sign, exponent or
        // thousands separator. Zero and values above uint.MaxValue are rejected because the result
        // needs a positive unsigned numerator.
        if (!double.TryParse(
            core,
            NumberStyles.AllowDecimalPoint,
            CultureInfo.InvariantCulture,
            out var datum)
            || datum <= 0
            || datum > uint.MaxValue
            || double.IsInfinity(datum)
            || double.IsNaN(datum))
        {
            return false;
        }

        return _TryFromPositiveDouble(datum, out parsed);
    }

    private static bool _TryFromPositiveDouble(double value, out ExifRational parsed)
    {
        parsed = default;

        // Whole decimals such as "50" or "8.0" become n/1 without a search.
        if (value == Math.Floor(value))
        {
            parsed = new((uint)value, 1);
            return true;
        }

        // Otherwise each denominator up to 10000 is tried with the nearest numerator. The pair
        // with the smallest error is kept, and the search stops once the error falls below
        // EPSILON. For 2.8, denominators 1 to 4 give errors 0.2, 0.2, about 0.133 and 0.05;
        // denominator 5 gives 14/5 exactly, so the search stops there.
        const double EPSILON = 0.00000001;
        const uint MAX_DENOMINATOR = 10000;
        uint best_numerator = 0;
        uint best_denominator = 1;
        var best_error = double.MaxValue;

        for (uint denominator = 1; denominator <= MAX_DENOMINATOR; denominator++)
        {
            var scaled = Math.Round(value * denominator, MidpointRounding.AwayFromZero);

            // Numerators that round to zero or exceed uint are skipped. A value below 0.00005
            // rounds to zero even at denominator 10000, so no candidate is found.
            if (scaled < 1 || scaled > uint.MaxValue)
            {
                continue;
            }

            var numerator = (uint)scaled;
            var error = Math.Abs((double)numerator / denominator - value);

            if (error < best_error)
            {
                best_error = error;
                best_numerator = numerator;
                best_denominator = denominator;

                if (error < EPSILON)
                {
                    break;
                }
            }
        }

        // No candidate was accepted, which happens only when every scaled numerator was skipped.
        if (best_numerator == 0)
        {
            return false;
        }

        // The strict less-than keeps the smallest denominator among equal errors, and reducing
        // afterwards guarantees lowest terms.
        parsed = _Reduce(best_numerator, best_denominator);
        return parsed.Numerator > 0 && parsed.Denominator != 0;
    }

    private static ExifRational _Reduce(uint numerator, uint denominator)
    {
        // Both arguments are positive on every call here, so gcd is at least 1 and both divisions
        // are exact.
        var gcd = _Gcd(numerator, denominator);
        return new(numerator / gcd, denominator / gcd);
    }

    private static uint _Gcd(uint left, uint right)
    {
        // This is Euclid's algorithm: 30 and 12 step to 12 and 6, then to 6 and 0, and 6 is
        // returned.
        while (right != 0)
        {
            var next = left % right;
            left = right;
            right = next;
        }

        return left;
    }

    /// <summary>
    /// The first parse pass tries these in order. They are the storage form; a date alone; ISO with
    /// a T separator, with and without up to seven optional fraction digits; and the
    /// colon-separated date form used by EXIF.
    /// </summary>
    private static readonly string[] _DateTimeExactFormats =
    [
        DateTimeFormat,
        "yyyy-MM-dd",
        "yyyy-MM-ddTHH:mm:ss",
        "yyyy-MM-ddTHH:mm:ss.FFFFFFF",
        "yyyy:MM:dd HH:mm:ss",
    ];

    /// <summary>
    /// This fixed sample is formatted only for the Windows-format hint in parse error messages.
    /// </summary>
    private static readonly DateTime _WindowsDateExample = new(
        2026,
        7,
        14,
        0,
        39,
        22,
        DateTimeKind.Unspecified);
}
