/*
 * Holds the argument helpers that tokens call from Compile. TryParseNamed splits key=value lists,
 * and ParseNamed adds error reporting and a whitelist of keys. The Get* readers apply fallbacks
 * and type conversion. JoinNamed, QuoteIfNeeded and the Format* writers produce text those readers
 * accept. Failures surface as FormatStringException prefixed with the token's display name.
 */
using System.Globalization;
using System.Text;
using Zenterel.Filters.Formatting.FormatString;

namespace Zenterel.Filters.Formatting.Tokens;

/// <summary>
/// Token-argument helpers. Named options are <c>key=value,key=value</c>: keys match ignoring case; commas and '='
/// inside nested tokens do not split; an unquoted value is trimmed; a value in double quotes (<c>""</c> for a quote)
/// is taken exactly. <see cref="JoinNamed"/> writes values so that <see cref="TryParseNamed"/> reads them back.
/// </summary>
internal static class FormatOptionsParsing
{
    /// <summary>Throws <see cref="FormatStringException"/> when <paramref name="tokenArgs"/> is not blank.</summary>
    internal static void RequireNoArgument(string? tokenArgs, string displayName)
    {
        if (!string.IsNullOrWhiteSpace(tokenArgs))
            throw new FormatStringException($"{displayName} takes no arguments (got '{tokenArgs}').");
    }

    /// <summary>The token as users write it, e.g. <c>&lt;file-name&gt;</c>.</summary>
    internal static string TokenDisplayName(IFormatToken token) => $"<{token.Names[0]}>";

    internal static bool TryParseNamed(string? args, out Dictionary<string, string> options)
    {
        // A new case-insensitive dictionary is assigned even when parsing fails, so the out value
        // is never null. Blank args count as success with no options.
        options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        if (string.IsNullOrWhiteSpace(args))
            return true;
        int start = 0;
        // Splits only at top-level commas. The text length is added as a final cut so the last
        // part goes through the same loop. For example, "a=1,b=2" gives cuts 3 and 7 and the parts
        // "a=1" and "b=2".
        var cuts = FormatStringSyntax.TopLevelIndexesOf(args, ',');
        cuts.Add(args.Length);
        foreach (int cut in cuts)
        {
            string part = args[start..cut];
            start = cut + 1;
            var equals = FormatStringSyntax.TopLevelIndexesOf(part, '=');
            // A part with no top-level '=' makes the whole text unreadable. That includes the
            // empty part left by "a=1,,b=2" or by a trailing comma.
            if (equals.Count == 0)
                return false;
            // Only the first top-level '=' splits the part, so any later '=' stays in the value.
            // For example, "f=a=b" gives key f and value "a=b".
            string key = part[..equals[0]].Trim();
            string value = part[(equals[0] + 1)..].Trim();
            // Quotes are stripped after trimming, so spaces outside the quotes are dropped and
            // spaces inside are kept. A doubled quote inside becomes a single quote.
            if (value.Length >= 2 && value[0] == '"' && value[^1] == '"')
                value = value[1..^1].Replace("\"\"", "\"");
            // An empty key fails, and so does a key repeated in any case, as in "a=1,A=2".
            if (key.Length == 0 || !options.TryAdd(key, value))
                return false;
        }

        return true;
    }

    /// <summary>Parses named options and rejects keys outside <paramref name="allowedKeys"/>; throws on bad text.</summary>
    internal static Dictionary<string, string> ParseNamed(string? args, IFormatToken token, params string[] allowedKeys)
    {
        if (!TryParseNamed(args, out var options))
            throw new FormatStringException($"{TokenDisplayName(token)}: cannot read options '{args}' (expected key=value,…).");
        // Keys are checked only after the text parsed, so an unknown key is reported only for
        // readable text.
        foreach (string key in options.Keys)
        {
            if (!allowedKeys.Contains(key, StringComparer.OrdinalIgnoreCase))
                throw new FormatStringException($"{TokenDisplayName(token)}: unknown option '{key}' (allowed: {string.Join(", ", allowedKeys)}).");
        }

        return options;
    }

    internal static string JoinNamed(params (string Key, string Value)[] pairs)
    {
        var text = new StringBuilder();
        foreach (var (key, value) in pairs)
        {
            if (text.Length > 0)
                text.Append(',');
            // A null value is written as empty, giving "key=", which reads back as an empty
            // string.
            text.Append(key).Append('=').Append(QuoteIfNeeded(value ?? string.Empty));
        }

        return text.ToString();
    }

    /// <summary>Quotes a value holding ',', '=', '"' or '&gt;' outside its nested tokens, or edge spaces.</summary>
    internal static string QuoteIfNeeded(string value)
    {
        // Edge whitespace forces quoting because the reader trims unquoted values. Separator
        // characters count only outside nested tokens, as HasTopLevelChar decides.
        bool needs = value.Length > 0 && (char.IsWhiteSpace(value[0]) || char.IsWhiteSpace(value[^1]))
            || FormatStringSyntax.HasTopLevelChar(value, ",=\">");
        // Inner quotes are doubled to match the reader's unescaping. For example, a"b becomes
        // "a""b".
        return needs ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
    }

    internal static string GetString(Dictionary<string, string> options, string key, string fallback) =>
        options.TryGetValue(key, out var value) ? value : fallback;

    internal static bool GetBool(Dictionary<string, string> options, string key, bool fallback, IFormatToken token)
    {
        // A missing or empty value uses the fallback. bool.TryParse accepts true and false in any
        // case, while 1, 0, yes and no match only as written.
        if (!options.TryGetValue(key, out var value) || value.Length == 0)
            return fallback;
        if (bool.TryParse(value, out bool flag))
            return flag;
        return value switch
        {
            "1" or "yes" => true,
            "0" or "no" => false,
            _ => throw new FormatStringException($"{TokenDisplayName(token)}: option '{key}' must be true or false (got '{value}')."),
        };
    }

    /// <summary>
    /// An empty value such as "length=" counts as absent and takes the fallback.
    /// </summary>
    internal static int GetInt(Dictionary<string, string> options, string key, int fallback, IFormatToken token) =>
        options.TryGetValue(key, out var value) && value.Length > 0 ? ParseInt(value, key, token) : fallback;

    internal static int ParseInt(string value, string what, IFormatToken token)
    {
        // Parsed with the invariant culture in Integer style, which allows a leading sign. So "-3"
        // parses, while "1,000" or "2.5" throws.
        if (int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int number))
            return number;
        throw new FormatStringException($"{TokenDisplayName(token)}: {what} must be a whole number (got '{value}').");
    }

    internal static string FormatBool(bool value) => value ? "true" : "false";

    internal static string FormatInt(int value) => value.ToString(CultureInfo.InvariantCulture);
}
