/*
 * Holds the EXIF values read from a JPEG's APP1 segment as nullable init-only properties, where
 * null marks an absent tag; display code reads the block through the overlay's Exif field.
 */
namespace Zenterel.Models.Tags.Image;

/// <summary>
/// Native JPEG APP1/EXIF absorption block shape.
/// </summary>
public sealed record ExifTagBlock
{
    /// <summary>
    /// When true, display code ignores this block and uses the metadata extractor snapshot instead.
    /// </summary>
    public bool Unreadable { get; init; }

    public string? Artist { get; init; }

    public string? Copyright { get; init; }

    public DateTime? DateTaken { get; init; }

    public string? Comment { get; init; }

    public string? WindowsTitle { get; init; }

    public string? WindowsSubject { get; init; }

    public string? WindowsAuthor { get; init; }

    public string? WindowsKeywords { get; init; }

    public string? WindowsComments { get; init; }

    public int? WindowsRating { get; init; }

    public string? Model { get; init; }

    public string? Software { get; init; }

    public int? ImageNumber { get; init; }

    public DateTime? DateTime { get; init; }

    public DateTime? DateTimeDigitized { get; init; }

    public ExifRational? Exposure { get; init; }

    public ExifRational? FNumber { get; init; }

    public int? Iso { get; init; }

    public ExifRational? FocalLength { get; init; }

    public int? FocalLength35mm { get; init; }

    /// <summary>
    /// Emptiness is decided by ExifTagFields, not by checking the properties here.
    /// </summary>
    public bool IsEmpty() => ExifTagFields.IsEmpty(this);
}
