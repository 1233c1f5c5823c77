/*
 * Merges an overlay's per-format blocks into one set of common fields. Blocks that exist are
 * visited in s_priority order, each key is mapped to a semantic field by
 * SemanticAudioFields.TryMapBlockField, and the first non-blank value for each field is kept.
 * Track and year are then cut down to their leading digits.
 */
using System.Globalization;

using Zenterel.Models.Tags.Audio;
using Zenterel.Utils;

namespace Zenterel.Metadata.Audio.Tags;

/// <summary>
/// The format-independent view of an audio overlay: for each field the first block that has it wins, in the order
/// ID3v2, Xiph, Apple, APE, ASF, RIFF INFO, ID3v1.
/// </summary>
public sealed record SemanticAudioTag
{
    /// <summary>
    /// The position in this array decides which block wins. For example, if ID3v2 has title "A" and
    /// ID3v1 has title "B", the result is "A".
    /// </summary>
    private static readonly AudioTagBlockKind[] s_priority =
    [
        AudioTagBlockKind.Id3v2, AudioTagBlockKind.Xiph, AudioTagBlockKind.Apple, AudioTagBlockKind.Ape,
        AudioTagBlockKind.Asf, AudioTagBlockKind.RiffInfo, AudioTagBlockKind.Id3v1,
    ];

    public string? Title { get; init; }
    public string? Album { get; init; }
    public string? Performers { get; init; }
    public string? Genre { get; init; }
    public string? Comment { get; init; }
    public uint? Track { get; init; }
    public uint? Year { get; init; }

    public static SemanticAudioTag FromOverlay(AudioTagOverlay overlay)
    {
        ArgumentNullException.ThrowIfNull(overlay);
        Dictionary<SemanticAudioField, string> values = [];

        foreach (AudioTagBlockKind kind in s_priority.Where(overlay.HasBlock))
        {
            foreach ((string key, string value) in _Fields(overlay, kind))
            {
                if (!string.IsNullOrWhiteSpace(key) && !value.IsBlank()
                    && SemanticAudioFields.TryMapBlockField(kind, key, out SemanticAudioField field))
                {
                    // TryAdd keeps the value from the higher-priority block and ignores later
                    // duplicates; the kept value is trimmed.
                    values.TryAdd(field, value.Trim());
                }
            }
        }

        return new SemanticAudioTag
        {
            Title = values.GetValueOrDefault(SemanticAudioField.Title),
            Album = values.GetValueOrDefault(SemanticAudioField.Album),
            Performers = values.GetValueOrDefault(SemanticAudioField.Performers),
            Genre = values.GetValueOrDefault(SemanticAudioField.Genre),
            Comment = values.GetValueOrDefault(SemanticAudioField.Comment),
            Track = _LeadingNumber(values.GetValueOrDefault(SemanticAudioField.Track)),
            Year = _LeadingNumber(values.GetValueOrDefault(SemanticAudioField.Year)),
        };
    }

    /// <summary>
    /// Apple atoms are not in a keyed block, so they are exposed as pairs keyed by the hex form of
    /// the atom type for TryMapBlockField to match. For other kinds, a missing block yields no
    /// pairs.
    /// </summary>
    private static IEnumerable<KeyValuePair<string, string>> _Fields(AudioTagOverlay overlay, AudioTagBlockKind kind) =>
        kind == AudioTagBlockKind.Apple
            ? overlay.Apple!.Atoms.Select(row => KeyValuePair.Create(
                Models.Tags.Audio.Apple.AppleAtomKeys.ToHex(row.AtomType.AsSpan()), DelimitedText.JoinOrNull(row.Values) ?? ""))
            : overlay.GetBlock(kind) ?? new Dictionary<string, string>();

    // "3/12" gives 3 and "2024-05-01" gives 2024; text without leading digits gives null.
    private static uint? _LeadingNumber(string? text)
    {
        // Null gives no digits. An empty digit string fails TryParse and returns null, as does a
        // run of digits above uint.MaxValue.
        string digits = new((text ?? "").TrimStart().TakeWhile(char.IsAsciiDigit).ToArray());
        return uint.TryParse(digits, NumberStyles.None, CultureInfo.InvariantCulture, out uint number) ? number : null;
    }
}
