/*
 * Maps each Audio Tag Setter field to the key it is written under in seven tag formats. Each
 * static instance pairs an optional semantic field with per-format default keys built by _Of.
 * KeyIn is called by AudioTagSetterFilter for each block. It first looks for a key the block
 * already holds that maps to the same semantic field, then falls back to the default, and returns
 * null when neither exists.
 */
using Zenterel.Models.Tags.Audio;
using Zenterel.Models.Tags.Audio.Apple;

namespace Zenterel.Filters.Audio;

/// <summary>
/// Where one Audio Tag Setter field lives in each tag format: the key a block already uses for the semantic field
/// (found through <see cref="SemanticAudioFields.TryMapBlockField"/>), else the format's usual key.
/// </summary>
internal sealed record AudioTagSetterKeys(SemanticAudioField? Semantic, IReadOnlyDictionary<AudioTagBlockKind, string> Defaults)
{
    /// <summary>
    /// _Of takes its arguments in this order: semantic, ID3v2, Xiph, APE, RIFF INFO, ASF, ID3v1,
    /// Apple. A null key means that format has no default for the field.
    /// </summary>
    internal static AudioTagSetterKeys Title { get; } = _Of(SemanticAudioField.Title, "TIT2", "TITLE", "Title", "INAM", "Title", "Title", AppleAtomKeys.Title);
    internal static AudioTagSetterKeys Artist { get; } = _Of(SemanticAudioField.Performers, "TPE1", "ARTIST", "Artist", "IART", "Author", "Artist", AppleAtomKeys.Artist);
    internal static AudioTagSetterKeys AlbumArtist { get; } = _Of(SemanticAudioField.AlbumArtists, "TPE2", "ALBUMARTIST", "Album Artist", null, "WM/AlbumArtist", null, AppleAtomKeys.AlbumArtist);
    internal static AudioTagSetterKeys Album { get; } = _Of(SemanticAudioField.Album, "TALB", "ALBUM", "Album", "IPRD", "WM/AlbumTitle", "Album", AppleAtomKeys.Album);
    internal static AudioTagSetterKeys Genre { get; } = _Of(SemanticAudioField.Genre, "TCON", "GENRE", "Genre", "IGNR", "WM/Genre", "Genre", AppleAtomKeys.Genre);
    internal static AudioTagSetterKeys Comment { get; } = _Of(SemanticAudioField.Comment, "COMM::", "COMMENT", "Comment", "ICMT", "WM/Text", "Comment", AppleAtomKeys.Comment);
    /// <summary>
    /// Publisher and Language have no semantic field, so KeyIn only ever returns their defaults,
    /// and RIFF INFO, ID3v1 and Apple blocks never receive them.
    /// </summary>
    internal static AudioTagSetterKeys Publisher { get; } = _Of(null, "TPUB", "PUBLISHER", "Publisher", null, "WM/Publisher", null, null);
    internal static AudioTagSetterKeys Copyright { get; } = _Of(SemanticAudioField.Copyright, "TCOP", "COPYRIGHT", "Copyright", "ICOP", "Copyright", null, AppleAtomKeys.Copyright);
    internal static AudioTagSetterKeys Composer { get; } = _Of(SemanticAudioField.Composers, "TCOM", "COMPOSER", "Composer", null, "WM/Composer", null, AppleAtomKeys.Composer);
    internal static AudioTagSetterKeys Conductor { get; } = _Of(SemanticAudioField.Conductor, "TPE3", "CONDUCTOR", "Conductor", null, "WM/Conductor", null, AppleAtomKeys.Conductor);
    internal static AudioTagSetterKeys Language { get; } = _Of(null, "TLAN", "LANGUAGE", "Language", null, "WM/Language", null, null);
    internal static AudioTagSetterKeys Year { get; } = _Of(SemanticAudioField.Year, "TDRC", "DATE", "Year", "ICRD", "WM/Year", "Year", AppleAtomKeys.Day);
    internal static AudioTagSetterKeys Bpm { get; } = _Of(SemanticAudioField.BeatsPerMinute, "TBPM", "BPM", "BPM", null, "WM/BeatsPerMinute", null, null);
    /// <summary>
    /// Track and Disc have no Apple default, so an Apple block gets them only through an existing
    /// key that KeyIn finds.
    /// </summary>
    internal static AudioTagSetterKeys Track { get; } = _Of(SemanticAudioField.Track, "TRCK", "TRACKNUMBER", "Track", "ITRK", "WM/TrackNumber", "Track", null);
    internal static AudioTagSetterKeys Disc { get; } = _Of(SemanticAudioField.Disc, "TPOS", "DISCNUMBER", "Disc", null, "WM/PartOfSet", null, null);

    /// <summary>The key to write in <paramref name="kind"/>; null when that format has no such field.</summary>
    internal string? KeyIn(AudioTagOverlay overlay, AudioTagBlockKind kind)
    {
        // Reusing the block's own key means a field stored under another accepted name is
        // overwritten rather than joined by a second entry under the default key. Example:
        // AlbumArtist has no RIFF default, so a RIFF INFO block gets it only if one of its keys
        // already maps to AlbumArtists.
        if (Semantic is { } semantic && overlay.GetBlock(kind) is { } block)
        {
            foreach (string key in block.Keys)
            {
                // Blank keys are passed over; the first match in the block's key order wins.
                if (!string.IsNullOrWhiteSpace(key)
                    && SemanticAudioFields.TryMapBlockField(kind, key, out SemanticAudioField field) && field == semantic)
                {
                    return key;
                }
            }
        }

        // Null when the format has no default, which makes the filter skip this block.
        return Defaults.GetValueOrDefault(kind);
    }

    private static AudioTagSetterKeys _Of(
        SemanticAudioField? semantic, string? id3v2, string? xiph, string? ape, string? riff, string? asf, string? id3v1, string? apple)
    {
        (AudioTagBlockKind Kind, string? Key)[] keys =
        [
            (AudioTagBlockKind.Id3v2, id3v2), (AudioTagBlockKind.Xiph, xiph), (AudioTagBlockKind.Ape, ape),
            (AudioTagBlockKind.RiffInfo, riff), (AudioTagBlockKind.Asf, asf), (AudioTagBlockKind.Id3v1, id3v1),
            (AudioTagBlockKind.Apple, apple),
        ];
        // Null keys are left out of the dictionary, so GetValueOrDefault yields null for those
        // kinds.
        return new(semantic, keys.Where(k => k.Key is not null).ToDictionary(k => k.Kind, k => k.Key!));
    }
}
