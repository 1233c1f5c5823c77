using Zenterel.Filters.Formatting.Tokens;

namespace Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;

/// <summary>
/// The token editors' side of the named-options grammar (<c>key=value,key=value</c>): it passes through to the
/// filters' <see cref="FormatOptionsParsing"/>, so the editors write exactly what the tokens read.
/// </summary>
internal static class NamedFormatOptionsBuilder
{
    /// <summary>Keys are matched ignoring case; false when the text is not <c>key=value,…</c>.</summary>
    public static bool TryParse(string? args, out Dictionary<string, string> options) =>
        FormatOptionsParsing.TryParseNamed(args, out options);

    public static string GetString(Dictionary<string, string> options, string key, string fallback) =>
        FormatOptionsParsing.GetString(options, key, fallback);

    /// <summary>Like the token's reading, but a value that is not a yes/no gives <paramref name="fallback"/>.</summary>
    public static bool GetBool(Dictionary<string, string> options, string key, bool fallback)
    {
        string value = FormatOptionsParsing.GetString(options, key, string.Empty);
        if (bool.TryParse(value, out bool flag))
            return flag;
        return value switch
        {
            "1" or "yes" => true,
            "0" or "no" => false,
            _ => fallback,
        };
    }

    /// <summary>A whole number, or <paramref name="fallback"/> when missing or not a number.</summary>
    public static int GetInt(Dictionary<string, string> options, string key, int fallback) =>
        int.TryParse(FormatOptionsParsing.GetString(options, key, string.Empty).Trim(), System.Globalization.NumberStyles.Integer,
            System.Globalization.CultureInfo.InvariantCulture, out int number) ? number : fallback;

    /// <summary>Writes the pairs, quoting values the parser would otherwise split.</summary>
    public static string Join(params (string Key, string Value)[] pairs) => FormatOptionsParsing.JoinNamed(pairs);

    public static string FormatBool(bool value) => FormatOptionsParsing.FormatBool(value);

    public static string FormatInt(int value) => FormatOptionsParsing.FormatInt(value);
}
