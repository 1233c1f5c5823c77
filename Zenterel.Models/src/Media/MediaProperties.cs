/*
 * Plain immutable records, one per kind of file, holding the metadata its reader found, plus the
 * interface that turns a GPS position into a nearby place. Reference-typed and nullable members
 * are null when a value is absent. Plain int, bool and TimeSpan members fall back to 0, false or
 * zero when not set, so "unknown" and "zero" look the same. Mp3AudioProperties hangs off
 * MediaProperties.Mp3 and is null for any stream not given MP3 details.
 */
namespace Zenterel.Models.Media;

/// <summary>Audio/video stream properties read once per file (TagLib#).</summary>
public sealed record MediaProperties
{
    public string? MimeType { get; init; }
    public bool PossiblyCorrupt { get; init; }
    /// <summary>
    /// Non-nullable, so an unset duration reads as TimeSpan.Zero.
    /// </summary>
    public TimeSpan Duration { get; init; }
    public string? MediaTypes { get; init; }
    public string? Description { get; init; }
    public int AudioBitrate { get; init; }
    public int AudioSampleRate { get; init; }
    public int BitsPerSample { get; init; }
    public int AudioChannels { get; init; }
    public int VideoWidth { get; init; }
    public int VideoHeight { get; init; }
    public DateTime? Created { get; init; }
    public DateTime? Modified { get; init; }
    /// <summary>
    /// Null unless the reader set MP3 frame details.
    /// </summary>
    public Mp3AudioProperties? Mp3 { get; init; }
}

/// <summary>MPEG audio frame header details of an MP3 stream.</summary>
public sealed record Mp3AudioProperties
{
    public int Bitrate { get; init; }
    public bool IsCopyrighted { get; init; }
    public TimeSpan Duration { get; init; }
    public bool IsVbr { get; init; }
    public int SampleRate { get; init; }
    public int Layer { get; init; }
    /// <summary>
    /// Initialised to "" rather than null, so callers can format it without a null check.
    /// </summary>
    public string MpegVersion { get; init; } = "";
    public string ChannelMode { get; init; } = "";
    public bool IsOriginal { get; init; }
    public bool IsProtected { get; init; }
}

/// <summary>Pixel size of an image file.</summary>
public sealed record ImageProperties
{
    /// <summary>
    /// Nullable, unlike the int sizes in MediaProperties: null means the size was not read, not a
    /// size of zero.
    /// </summary>
    public int? Width { get; init; }
    public int? Height { get; init; }
}

/// <summary>PDF document information dictionary.</summary>
public sealed record PdfDocumentInfo
{
    public string? Title { get; init; }
    public string? Author { get; init; }
    public string? Subject { get; init; }
    public string? Keywords { get; init; }
    public string? Creator { get; init; }
    public string? Producer { get; init; }
    /// <summary>
    /// DateTimeOffset keeps the offset stored with the date, whereas OfficeDocumentInfo uses
    /// DateTime.
    /// </summary>
    public DateTimeOffset? Created { get; init; }
    public DateTimeOffset? Modified { get; init; }
    public int PageCount { get; init; }
}

/// <summary>EPUB package metadata (Dublin Core).</summary>
public sealed record EpubDocumentInfo
{
    public string? Title { get; init; }
    public string? Author { get; init; }
    public string? Publisher { get; init; }
    public string? Language { get; init; }
    public string? Subject { get; init; }
    public string? Description { get; init; }
    /// <summary>
    /// Kept as the raw text from the package and not parsed into a date.
    /// </summary>
    public string? Date { get; init; }
}

/// <summary>Office Open XML core properties.</summary>
public sealed record OfficeDocumentInfo
{
    public string? Title { get; init; }
    public string? Author { get; init; }
    public string? Subject { get; init; }
    public string? Keywords { get; init; }
    public string? Category { get; init; }
    public string? Description { get; init; }
    public string? LastModifiedBy { get; init; }
    public DateTime? Created { get; init; }
    public DateTime? Modified { get; init; }
}

/// <summary>Nearest place found by a GeoNames lookup; empty when the file has no GPS position.</summary>
public sealed record GeoNamesInfo
{
    public string? PlaceName { get; init; }
    public string? CountryName { get; init; }
    public string? CountryCode { get; init; }
    public string? AdminName1 { get; init; }
    /// <summary>
    /// Null when the lookup reported no distance.
    /// </summary>
    public double? DistanceKm { get; init; }
}

/// <summary>Finds the populated place nearest to a GPS position.</summary>
public interface IGeoNamesLookup
{
    /// <summary>
    /// Latitude comes before longitude. radiusKm and language are optional and left for the
    /// implementation to default.
    /// </summary>
    GeoNamesInfo FindNearby(double latitude, double longitude, double? radiusKm, string? language);
}
