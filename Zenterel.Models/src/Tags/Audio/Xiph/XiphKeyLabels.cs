/*
 * Maps Vorbis comment keys to the labels and tips their columns and tokens show, and lists the
 * keys that XiphRenameListFields turns into columns. Matching ignores case, as the Xiph block of
 * AudioTagOverlay does, so "title" finds TITLE.
 */
namespace Zenterel.Models.Tags.Audio.Xiph;

/// <summary>Labels and tips of the Vorbis comment keys the columns and tokens offer.</summary>
public static class XiphKeyLabels
{
    /// <summary>
    /// Ends with the ten identifier keys, spelled as the XiphKey values of AudioCatalogFieldMaps.
    /// If one of those keys changes there without a matching change here, its column shows the raw
    /// key and no tip.
    /// </summary>
    private static readonly Dictionary<string, (string Label, string Tip)> s_keyToLabel = new(StringComparer.OrdinalIgnoreCase)
    {
        ["TITLE"] = ("Title", "Track title (TITLE)."),
        ["ARTIST"] = ("Artist", "Track artist (ARTIST)."),
        ["ALBUM"] = ("Album", "Album title (ALBUM)."),
        ["ALBUMARTIST"] = ("Album Artist", "Album artist (ALBUMARTIST)."),
        ["COMPOSER"] = ("Composer", "Composer (COMPOSER)."),
        ["CONDUCTOR"] = ("Conductor", "Conductor (CONDUCTOR)."),
        ["GENRE"] = ("Genre", "Genre (GENRE)."),
        ["COMMENT"] = ("Comment", "Comment (COMMENT)."),
        ["DESCRIPTION"] = ("Description", "Description (DESCRIPTION)."),
        ["LYRICS"] = ("Lyrics", "Lyrics (LYRICS)."),
        ["UNSYNCEDLYRICS"] = ("Unsynced Lyrics", "Unsynchronised lyrics (UNSYNCEDLYRICS)."),
        ["COPYRIGHT"] = ("Copyright", "Copyright (COPYRIGHT)."),
        ["GROUPING"] = ("Grouping", "Grouping (GROUPING)."),
        ["CONTENTGROUP"] = ("Content Group", "Content group (CONTENTGROUP)."),
        ["DATE"] = ("Date", "Release date (DATE)."),
        ["YEAR"] = ("Year", "Release year (YEAR)."),
        ["TRACKNUMBER"] = ("Track Number", "Track number (TRACKNUMBER)."),
        ["TRACKTOTAL"] = ("Track Total", "Number of tracks (TRACKTOTAL)."),
        ["TOTALTRACKS"] = ("Total Tracks", "Number of tracks (TOTALTRACKS)."),
        ["DISCNUMBER"] = ("Disc Number", "Disc number (DISCNUMBER)."),
        ["DISCTOTAL"] = ("Disc Total", "Number of discs (DISCTOTAL)."),
        ["TOTALDISCS"] = ("Total Discs", "Number of discs (TOTALDISCS)."),
        ["BPM"] = ("BPM", "Beats per minute (BPM)."),
        ["TEMPO"] = ("Tempo", "Tempo (TEMPO)."),
        ["ASIN"] = ("ASIN", "Amazon product number (ASIN)."),
        ["MUSICBRAINZ_ARTISTID"] = ("MusicBrainz Artist Id", "MusicBrainz artist id (MUSICBRAINZ_ARTISTID)."),
        ["MUSICBRAINZ_ALBUMARTISTID"] = ("MusicBrainz Album Artist Id", "MusicBrainz album artist id (MUSICBRAINZ_ALBUMARTISTID)."),
        ["MUSICBRAINZ_ALBUMID"] = ("MusicBrainz Album Id", "MusicBrainz release id (MUSICBRAINZ_ALBUMID)."),
        ["MUSICBRAINZ_TRACKID"] = ("MusicBrainz Track Id", "MusicBrainz track id (MUSICBRAINZ_TRACKID)."),
        ["MUSICBRAINZ_DISCID"] = ("MusicBrainz Disc Id", "MusicBrainz disc id (MUSICBRAINZ_DISCID)."),
        ["MUSICBRAINZ_ALBUMSTATUS"] = ("MusicBrainz Album Status", "MusicBrainz release status (MUSICBRAINZ_ALBUMSTATUS)."),
        ["MUSICBRAINZ_ALBUMTYPE"] = ("MusicBrainz Album Type", "MusicBrainz release type (MUSICBRAINZ_ALBUMTYPE)."),
        ["MUSICBRAINZ_RELEASECOUNTRY"] = ("MusicBrainz Release Country", "MusicBrainz release country (MUSICBRAINZ_RELEASECOUNTRY)."),
        ["MUSICIP_PUID"] = ("MusicIP PUID", "MusicIP PUID (MUSICIP_PUID)."),
    };

    /// <summary>
    /// Keys keep the upper-case spelling written above.
    /// </summary>
    public static IReadOnlyList<string> KnownKeys { get; } = [.. s_keyToLabel.Keys];

    /// <summary>
    /// Case-insensitive lookup, so "tracknumber" gives "Track Number", while an unknown "FOO" gives
    /// "FOO".
    /// </summary>
    public static string For(string key) => s_keyToLabel.TryGetValue(key, out var entry) ? entry.Label : key;

    /// <summary>
    /// Null for a key without an entry, meaning there is no tip to show.
    /// </summary>
    public static string? Tip(string key) => s_keyToLabel.TryGetValue(key, out var entry) ? entry.Tip : null;
}
