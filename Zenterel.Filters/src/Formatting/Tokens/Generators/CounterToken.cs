/*
 * Compiles a counter token from either the positional form or named options into one set of
 * settings. It checks the length once and returns a formatter that computes the value from the
 * item's list index or folder index. The padding width is worked out per item, because auto
 * padding depends on how many items share the scope.
 */
using System.Globalization;
using Zenterel.Filters.Formatting.FormatString;

namespace Zenterel.Filters.Formatting.Tokens.Generators;

/// <summary>
/// Counter from the item's place in the Rename List: <c>initial + step × index</c>, the index counted over the whole
/// list (<c>resetScope=global</c>) or within the item's folder (<c>resetScope=folder</c>).
/// Named form <c>counter:initial=1,step=1,padding=none|auto|custom,length=2,resetScope=global|folder</c>; the v7 form
/// <c>counter:start,step,zeros(0 none, 1 auto, 2 custom),length,folder(0/1)</c> is read too.
/// <c>auto</c> pads to the digits of the largest value in the scope, <c>custom</c> to <c>length</c>.
/// </summary>
[FormatTokenInfo("Counter", "General", "Incrementing number by list or folder position", "counter:initial=1,step=1,padding=none,length=2,resetScope=global")]
internal sealed class CounterToken : IFormatToken
{
    public IReadOnlyList<string> Names { get; } = ["counter"];

    public Formatter Compile(string tokenArgs)
    {
        int initial = 1, step = 1, length = 2;
        var padding = CounterLeadingZerosMode.None;
        bool perFolder = false;
        // Text without any '=' is read as the positional form. Blank text, or text with an '=',
        // goes through the named parser, so the two forms cannot be mixed and blank gives all
        // defaults.
        if (!string.IsNullOrWhiteSpace(tokenArgs) && !tokenArgs.Contains('='))
        {
            // A plain split, not a top-level one, and it needs exactly five parts. For example,
            // "10,5,2,3,1" gives start 10, step 5, custom padding to 3 digits, counted per folder.
            string[] parts = tokenArgs.Split(',');
            if (parts.Length != 5)
                throw new FormatStringException($"{FormatOptionsParsing.TokenDisplayName(this)}: expected key=value options or start,step,zeros,length,folder.");
            initial = FormatOptionsParsing.ParseInt(parts[0], "start", this);
            step = FormatOptionsParsing.ParseInt(parts[1], "step", this);
            padding = FormatOptionsParsing.ParseInt(parts[2], "zeros", this) switch
            {
                0 => CounterLeadingZerosMode.None,
                1 => CounterLeadingZerosMode.Automatic,
                2 => CounterLeadingZerosMode.Custom,
                _ => throw new FormatStringException($"{FormatOptionsParsing.TokenDisplayName(this)}: zeros must be 0, 1 or 2."),
            };
            length = FormatOptionsParsing.ParseInt(parts[3], "length", this);
            // Any folder value other than 1, such as 0 or 2, means global.
            perFolder = FormatOptionsParsing.ParseInt(parts[4], "folder", this) == 1;
        }
        else
        {
            var options = FormatOptionsParsing.ParseNamed(tokenArgs, this, "initial", "step", "padding", "length", "resetScope");
            initial = FormatOptionsParsing.GetInt(options, "initial", initial, this);
            step = FormatOptionsParsing.GetInt(options, "step", step, this);
            length = FormatOptionsParsing.GetInt(options, "length", length, this);
            // Values are lower-cased before matching, and an empty "padding=" value means none.
            padding = FormatOptionsParsing.GetString(options, "padding", "none").ToLowerInvariant() switch
            {
                "none" or "" => CounterLeadingZerosMode.None,
                "auto" or "automatic" => CounterLeadingZerosMode.Automatic,
                "custom" or "fixed" => CounterLeadingZerosMode.Custom,
                var other => throw new FormatStringException($"{FormatOptionsParsing.TokenDisplayName(this)}: padding must be none, auto or custom (got '{other}')."),
            };
            // An empty "resetScope=" value means global.
            perFolder = FormatOptionsParsing.GetString(options, "resetScope", "global").ToLowerInvariant() switch
            {
                "global" or "" => false,
                "folder" => true,
                var other => throw new FormatStringException($"{FormatOptionsParsing.TokenDisplayName(this)}: resetScope must be global or folder (got '{other}')."),
            };
        }

        // Checked after either form, so both forms share the 0-32 range. Only custom padding uses
        // the length as the width.
        if (length is < 0 or > 32)
            throw new FormatStringException($"{FormatOptionsParsing.TokenDisplayName(this)}: length must be 0-32 (got {length}).");

        return item =>
        {
            int index = perFolder ? item.Preview.InFolderIndex : item.Preview.RenameListIndex;
            // Computed in long so initial + step × index cannot overflow int. For example, step
            // 1,000,000 at index 5,000 reaches 5,000,000,000.
            long value = initial + (long)step * index;
            // Auto width is the digit count of the larger magnitude of the first and last value in
            // the scope. The scope size comes from the folder sibling count or the total list
            // count, with a floor of 1. For example, initial 1, step 1 and 120 items give a last
            // value of 120 and a width of 3, so index 0 gives "001".
            int width = padding switch
            {
                CounterLeadingZerosMode.Custom => length,
                CounterLeadingZerosMode.Automatic => _Digits(Math.Max(
                    Math.Abs((long)initial),
                    Math.Abs(initial + (long)step * (Math.Max(1, perFolder ? item.Preview.RenameListFolderSiblingCount : item.Preview.RenameListTotalCount) - 1)))),
                _ => 0,
            };
            // Padding applies to the magnitude and the minus sign is added afterwards. So -5 with
            // width 3 gives "-005", and the sign is not counted in the width.
            string digits = Math.Abs(value).ToString(CultureInfo.InvariantCulture).PadLeft(width, '0');
            return value < 0 ? "-" + digits : digits;
        };
    }

    /// <summary>
    /// Counts the characters of the value's invariant text. The callers pass absolute values, so
    /// that count is the number of digits.
    /// </summary>
    private static int _Digits(long value) => value.ToString(CultureInfo.InvariantCulture).Length;
}
