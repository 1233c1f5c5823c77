/*
 * Names the audio tag formats and the format-independent fields, and gives the key each identifier
 * field uses in Xiph, APE, ASF and ID3v2. ApeKnownKeys and AsfDescriptorNames append their column
 * of AudioCatalogFieldMaps to their fixed lists.
 */
namespace Zenterel.Models.Tags.Audio;

/// <summary>The audio tag formats the overlay models.</summary>
public enum AudioTagBlockKind
{
    /// <summary>
    /// AudioTagOverlay sorts block kinds by enum value, so the member order here is the order
    /// PresentBlockKinds reports.
    /// </summary>
    Id3v1,
    Id3v2,
    Xiph,
    Ape,
    RiffInfo,
    /// <summary>
    /// Apple data lives in AudioTagOverlay.Apple, not in the key/value blocks.
    /// </summary>
    Apple,
    Asf,
}

/// <summary>Format-independent audio tag fields.</summary>
public enum SemanticAudioField
{
    Title,
    Album,
    Performers,
    AlbumArtists,
    Composers,
    Genre,
    Comment,
    Lyrics,
    Copyright,
    Grouping,
    Conductor,
    BeatsPerMinute,
    Year,
    Track,
    TrackCount,
    Disc,
    DiscCount,
    /// <summary>
    /// Only the fields from AmazonId onward have rows in AudioCatalogFieldMaps.
    /// </summary>
    AmazonId,
    MusicBrainzArtistId,
    MusicBrainzReleaseArtistId,
    MusicBrainzReleaseId,
    MusicBrainzTrackId,
    MusicBrainzDiscId,
    MusicBrainzReleaseStatus,
    MusicBrainzReleaseType,
    MusicBrainzReleaseCountry,
    MusicIpId,
}

/// <summary>How one identifier field is spelled in each tag format.</summary>
public sealed record AudioCatalogFieldMap(
    SemanticAudioField Field, string XiphKey, string ApeKey, string AsfDescriptor, string Id3v2TxxxDescription);

/// <summary>The identifier fields that each format stores under its own key (ID3v2 as TXXX frames).</summary>
public static class AudioCatalogFieldMaps
{
    /// <summary>
    /// Each identifier field appears once. The Xiph and APE keys are spelled identically, ASF uses
    /// slash-separated names, and ID3v2 stores the TXXX description, which
    /// Id3v2FrameIdentity.ToExactKey turns into a key such as "TXXX:ASIN". XiphKeyLabels holds a
    /// label for each XiphKey here.
    /// </summary>
    public static IReadOnlyList<AudioCatalogFieldMap> All { get; } =
    [
        new(SemanticAudioField.AmazonId, "ASIN", "ASIN", "Amazon/ASIN", "ASIN"),
        new(SemanticAudioField.MusicBrainzArtistId, "MUSICBRAINZ_ARTISTID", "MUSICBRAINZ_ARTISTID", "MusicBrainz/Artist Id", "MusicBrainz Artist Id"),
        new(SemanticAudioField.MusicBrainzReleaseArtistId, "MUSICBRAINZ_ALBUMARTISTID", "MUSICBRAINZ_ALBUMARTISTID", "MusicBrainz/Album Artist Id", "MusicBrainz Album Artist Id"),
        new(SemanticAudioField.MusicBrainzReleaseId, "MUSICBRAINZ_ALBUMID", "MUSICBRAINZ_ALBUMID", "MusicBrainz/Album Id", "MusicBrainz Album Id"),
        new(SemanticAudioField.MusicBrainzTrackId, "MUSICBRAINZ_TRACKID", "MUSICBRAINZ_TRACKID", "MusicBrainz/Track Id", "MusicBrainz Track Id"),
        new(SemanticAudioField.MusicBrainzDiscId, "MUSICBRAINZ_DISCID", "MUSICBRAINZ_DISCID", "MusicBrainz/Disc Id", "MusicBrainz Disc Id"),
        new(SemanticAudioField.MusicBrainzReleaseStatus, "MUSICBRAINZ_ALBUMSTATUS", "MUSICBRAINZ_ALBUMSTATUS", "MusicBrainz/Album Status", "MusicBrainz Album Status"),
        new(SemanticAudioField.MusicBrainzReleaseType, "MUSICBRAINZ_ALBUMTYPE", "MUSICBRAINZ_ALBUMTYPE", "MusicBrainz/Album Type", "MusicBrainz Album Type"),
        new(SemanticAudioField.MusicBrainzReleaseCountry, "MUSICBRAINZ_RELEASECOUNTRY", "MUSICBRAINZ_RELEASECOUNTRY", "MusicBrainz/Album Release Country", "MusicBrainz Album Release Country"),
        new(SemanticAudioField.MusicIpId, "MUSICIP_PUID", "MUSICIP_PUID", "MusicIP/PUID", "MusicIP PUID"),
    ];
}
