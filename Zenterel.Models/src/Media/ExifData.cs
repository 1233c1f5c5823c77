/*
 * Holds the EXIF values read from an image and turns any one of them into display text.
 * ExifPropertyField names each value, and ExifDataFormatting.Format picks the rendering by field.
 * Date fields are fetched through GetDate and passed to DateTimeValueDisplay.FormatColumn. GPS
 * coordinates are printed as invariant decimals. Every other field is read through _Text. A
 * missing record or a missing value always gives an empty string, never null.
 */
using System.Globalization;

namespace Zenterel.Models.Media;

/// <summary>EXIF values read from an image by the metadata reader (read-only; edits go through the image tag overlay).</summary>
public sealed record ExifData
{
    public string? Make { get; init; }
    public string? Model { get; init; }
    public string? Software { get; init; }
    public string? Artist { get; init; }
    public string? Copyright { get; init; }
    public string? Description { get; init; }
    public string? Title { get; init; }
    public string? Subject { get; init; }
    public string? Author { get; init; }
    public string? Keywords { get; init; }
    public string? Comments { get; init; }
    /// <summary>
    /// FormatColumn shows a date that equals default(DateTime) as empty, just like a null one.
    /// </summary>
    public DateTime? DateTaken { get; init; }
    public DateTime? DateTime { get; init; }
    public DateTime? DateTimeDigitized { get; init; }
    public string? ImageNumber { get; init; }
    public string? Exposure { get; init; }
    public string? FNumber { get; init; }
    public string? Iso { get; init; }
    public string? FocalLength { get; init; }
    public string? FocalLength35mm { get; init; }
    /// <summary>
    /// Format prints this as "0.######" in the invariant culture, so 48.12345678 becomes
    /// "48.123457" and 48.5 becomes "48.5", with a dot whatever the user's locale.
    /// </summary>
    public double? GpsLatitude { get; init; }
    public double? GpsLongitude { get; init; }
    public string? CameraFolderNumber { get; init; }
    public string? CameraFileNumber { get; init; }
}

/// <summary>The EXIF values the Rename List and the tokens can show.</summary>
public enum ExifPropertyField
{
    /// <summary>
    /// Every member needs a case in Format, either the date or GPS arms or _Text. A new member with
    /// no case makes Format throw ArgumentOutOfRangeException.
    /// </summary>
    Make,
    CameraFolderNumber,
    CameraFileNumber,
    Artist,
    Copyright,
    DateTaken,
    DateTime,
    DateTimeDigitized,
    Description,
    Title,
    Subject,
    Author,
    Keywords,
    Comments,
    Model,
    Software,
    ImageNumber,
    Exposure,
    FNumber,
    Iso,
    FocalLength,
    FocalLength35mm,
    GpsLatitude,
    GpsLongitude,
}

public static class ExifDataFormatting
{
    /// <summary>The field as display text; empty when the file has no EXIF or no such value.</summary>
    public static string Format(ExifData? exif, ExifPropertyField field)
    {
        // This check comes before the switch, so date, GPS and text fields alike give "" for a
        // file without EXIF.
        if (exif is null)
        {
            return string.Empty;
        }

        // The date and GPS arms must stay ahead of the default arm, because _Text throws for those
        // fields.
        return field switch
        {
            ExifPropertyField.DateTaken or ExifPropertyField.DateTime or ExifPropertyField.DateTimeDigitized =>
                DateTimeValueDisplay.FormatColumn(GetDate(exif, field)),
            ExifPropertyField.GpsLatitude => exif.GpsLatitude?.ToString("0.######", CultureInfo.InvariantCulture) ?? string.Empty,
            ExifPropertyField.GpsLongitude => exif.GpsLongitude?.ToString("0.######", CultureInfo.InvariantCulture) ?? string.Empty,
            _ => _Text(exif, field) ?? string.Empty,
        };
    }

    /// <summary>The date of a date field; null for other fields or when absent.</summary>
    public static DateTime? GetDate(ExifData? exif, ExifPropertyField field) => field switch
    {
        ExifPropertyField.DateTaken => exif?.DateTaken,
        ExifPropertyField.DateTime => exif?.DateTime,
        ExifPropertyField.DateTimeDigitized => exif?.DateTimeDigitized,
        _ => null,
    };

    /// <summary>
    /// Covers only the text-valued fields. Format never passes a date or GPS field here, so the
    /// throwing arm is reached only by an unknown enum value.
    /// </summary>
    private static string? _Text(ExifData exif, ExifPropertyField field) => field switch
    {
        ExifPropertyField.Make => exif.Make,
        ExifPropertyField.CameraFolderNumber => exif.CameraFolderNumber,
        ExifPropertyField.CameraFileNumber => exif.CameraFileNumber,
        ExifPropertyField.Artist => exif.Artist,
        ExifPropertyField.Copyright => exif.Copyright,
        ExifPropertyField.Description => exif.Description,
        ExifPropertyField.Title => exif.Title,
        ExifPropertyField.Subject => exif.Subject,
        ExifPropertyField.Author => exif.Author,
        ExifPropertyField.Keywords => exif.Keywords,
        ExifPropertyField.Comments => exif.Comments,
        ExifPropertyField.Model => exif.Model,
        ExifPropertyField.Software => exif.Software,
        ExifPropertyField.ImageNumber => exif.ImageNumber,
        ExifPropertyField.Exposure => exif.Exposure,
        ExifPropertyField.FNumber => exif.FNumber,
        ExifPropertyField.Iso => exif.Iso,
        ExifPropertyField.FocalLength => exif.FocalLength,
        ExifPropertyField.FocalLength35mm => exif.FocalLength35mm,
        _ => throw new ArgumentOutOfRangeException(nameof(field), field, null),
    };
}
