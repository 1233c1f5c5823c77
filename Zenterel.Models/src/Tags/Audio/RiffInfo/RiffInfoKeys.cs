/*
 * Holds the RIFF INFO chunk ids the columns offer, each with a label and a tip. Lookups are
 * ordinal and case-sensitive.
 */
namespace Zenterel.Models.Tags.Audio.RiffInfo;

public static class RiffInfoKnownKeys
{
    /// <summary>
    /// Derived from KeyToLabel, so adding an entry there also adds a known key.
    /// </summary>
    public static IReadOnlyList<string> All { get; } = [.. RiffInfoKeyLabels.KeyToLabel.Keys];
}

public static class RiffInfoKeyLabels
{
    internal static IReadOnlyDictionary<string, (string Label, string Tip)> KeyToLabel { get; } =
        new Dictionary<string, (string, string)>(StringComparer.Ordinal)
        {
            ["INAM"] = ("Title", "Title (INAM)."),
            ["IART"] = ("Artist", "Artist (IART)."),
            ["IPRD"] = ("Album", "Product / album (IPRD)."),
            ["IGNR"] = ("Genre", "Genre (IGNR)."),
            ["ICMT"] = ("Comment", "Comment (ICMT)."),
            ["ICOP"] = ("Copyright", "Copyright (ICOP)."),
            ["ICRD"] = ("Date", "Creation date (ICRD)."),
            ["ITRK"] = ("Track", "Track number (ITRK)."),
            ["ISFT"] = ("Software", "Encoding software (ISFT)."),
        };

    /// <summary>
    /// An unknown id shows as itself; for example, "IENG" shows "IENG".
    /// </summary>
    public static string For(string key) => KeyToLabel.TryGetValue(key, out var entry) ? entry.Label : key;

    /// <summary>
    /// Null for an unknown id, meaning it has no tip.
    /// </summary>
    public static string? Tip(string key) => KeyToLabel.TryGetValue(key, out var entry) ? entry.Tip : null;
}
