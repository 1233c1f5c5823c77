/*
 * Changes the date, the time or both on one timestamp of a rename item's preview. _Setup compiles
 * the Date and Time option strings into Formatter delegates once. ApplyCore runs them for each
 * item, parses the text strictly, and throws FormatException on text it cannot parse. An
 * out-of-range date is then dropped, and the timestamp is updated only if a date or a time is
 * left. Until _Setup runs, both formatters stay EmptyFormatter, so it must come before ApplyCore.
 */
using Zenterel.Filters.Formatting;
using Zenterel.Filters.Formatting.FormatString;
using Zenterel.Models.Filters;
using Zenterel.Models.Filters.Attributes;
using Zenterel.Models.Media;
using Zenterel.Models.Rename;
using System.Globalization;
using System.Text.Json;

namespace Zenterel.Filters.Attributes;

/// <summary>
/// Sets the date and/or time portion of the timestamp chosen by the Apply-to chip. Setting only
/// the date keeps the existing time; setting only the time keeps the existing date. A date outside
/// the supported range is ignored, and with nothing to apply it changes nothing.
/// </summary>
[FilterPalette(FilterGroup.Attributes, "Date/Time Setter")]
public sealed record DateTimeSetterFilter(DateTimeSetterOptions Options)
    : BaseFilter, IFixedApplyToFilter
{
    /// <summary>
    /// The default constructor writes today's date with this same pattern, so its default Date
    /// always parses.
    /// </summary>
    private const string DateFormat = "yyyy-MM-dd";
    /// <summary>
    /// The quoted colons stay literal, because an unquoted ':' would become the culture's time
    /// separator.
    /// </summary>
    private const string TimeFormatWithSeconds = "HH':'mm':'ss";
    private const string TimeFormatMinutes = "HH':'mm";

    /// <summary>
    /// TryParseExact tries both patterns, so "07:30" matches the minutes form and gets zero
    /// seconds.
    /// </summary>
    private static readonly string[] s_TimeFormats =
    [
        TimeFormatWithSeconds,
        TimeFormatMinutes
    ];

    /// <summary>
    /// Starts as EmptyFormatter so the field is never null before _Setup.
    /// </summary>
    private Formatter _dateFormatter = FormatStringCompiler.EmptyFormatter;
    private Formatter _timeFormatter = FormatStringCompiler.EmptyFormatter;

    /// <summary>Parameterless ctor so source generators/tests can construct a default instance.</summary>
    public DateTimeSetterFilter()
        : this(new DateTimeSetterOptions(
            TimestampField.Modified,
            SetDate: true,
            Date: DateTime.Today.ToString(DateFormat, CultureInfo.InvariantCulture),
            SetTime: true,
            Time: DateTime.Now.ToString(TimeFormatWithSeconds, CultureInfo.InvariantCulture)))
    {
    }

    public override string Type => "DateTimeSetter";

    public string FixedApplyToLabel => FixedFilterApplyToLabels.ForTimestampField(Options.TimestampField);

    protected override void _Setup()
    {
        // A part that is switched off is not compiled; ApplyCore never calls its formatter.
        _dateFormatter = Options.SetDate ? FormatStringCompiler.CompileOrLiteral(Options.Date) : FormatStringCompiler.EmptyFormatter;
        _timeFormatter = Options.SetTime ? FormatStringCompiler.CompileOrLiteral(Options.Time) : FormatStringCompiler.EmptyFormatter;
    }

    protected internal override void ApplyCore(RenameItem item)
    {
        DateOnly? resolvedDate = null;
        TimeOnly? resolvedTime = null;

        // A parse failure throws here, so the item gets no change even if the other part was
        // valid.
        if (Options.SetDate)
            resolvedDate = ParseDateOrThrow(_dateFormatter(item));

        if (Options.SetTime)
            resolvedTime = ParseTimeOrThrow(_timeFormatter(item));

        // An out-of-range date is skipped without error, while a valid time is still applied.
        bool applyDate = resolvedDate is { } d && FileTimestampDateLimits.IsInRange(d);
        bool applyTime = resolvedTime is not null;
        // Leaves the preview untouched when neither part survives.
        if (!applyDate && !applyTime)
            return;

        // The date is passed only when it is in range, so Apply sees null for a dropped date.
        item.Preview.UpdateTimestamp(Options.TimestampField, current =>
            Apply(
                current,
                applyDate ? resolvedDate : null,
                resolvedTime));
    }

    /// <summary>
    /// Applies the date first, keeping the current time of day and Kind, then the time, keeping the
    /// new date. For example, 2020-05-01 14:30 with date 2024-02-10 and time 08:15 gives 2024-02-10
    /// 14:30, then 2024-02-10 08:15:00.
    /// </summary>
    static DateTime Apply(DateTime current, DateOnly? date, TimeOnly? time)
    {
        var result = current;
        if (date is { } d)
            result = d.ToDateTime(TimeOnly.FromDateTime(result), result.Kind);
        if (time is { } t)
            result = DateOnly.FromDateTime(result).ToDateTime(t, result.Kind);
        return result;
    }

    /// <summary>
    /// Only outer whitespace is trimmed, and the match is exact, so "2024-2-1" or "2024-02-01 x"
    /// throws.
    /// </summary>
    private static DateOnly ParseDateOrThrow(string resolved)
    {
        if (DateOnly.TryParseExact(resolved.Trim(),
            DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d))
            return d;

        throw new FormatException(
            $"Date/Time Setter date must be yyyy-MM-dd (or a template that expands to that). Got '{resolved}'.");
    }

    private static TimeOnly ParseTimeOrThrow(string resolved)
    {
        // HH takes 00 to 23; "24:00" or a 12-hour "7:30 PM" fails.
        if (TimeOnly.TryParseExact(resolved.Trim(),
            s_TimeFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var t))
            return t;

        throw new FormatException(
            $"Date/Time Setter time must be HH:mm:ss or HH:mm (or a template that expands to that). Got '{resolved}'.");
    }
}
