/*
 * Turns one EXIF field, named by an ExifTagBlock property name, into display text or a typed
 * value, taken from one of two sources. JPEG files whose EXIF block is readable use the decoded
 * overlay; other files use the metadata extractor snapshot, which is formatted to text and, for
 * integers and rationals, parsed back. Each public method first checks the key and its kind
 * against ExifTagFields, then applies the WindowsRating skip where relevant, then picks the
 * source. Parse failures on the fallback path become null rather than exceptions.
 */
using Zenterel.Models.Media;

namespace Zenterel.Models.Tags.Image;

/// <summary>
/// Formats one EXIF cell from a decoded overlay or metadata extractor snapshot.
/// </summary>
public static class ExifTagFieldDisplay
{
    /// <summary>
    /// Returns empty text, not null, for a missing value; a JPEG overlay with no EXIF block also
    /// yields empty text and does not fall back.
    /// </summary>
    public static string Format(ImageTagOverlay overlay, ExifData? exif, string key)
    {
        ArgumentNullException.ThrowIfNull(overlay);
        if (!ExifTagFields.TryGet(key, out var field))
            throw new ArgumentException($"Unrecognized EXIF field '{key}'.", nameof(key));

        // WindowsRating has no case in MetadataExtractorField, so without this check a non-JPEG
        // file or an unreadable block would throw instead of showing a blank cell.
        if (SkipMetadataExtractorFallback(overlay, key))
            return string.Empty;

        if (UseOverlay(overlay))
        {
            if (overlay.Exif is null)
                return string.Empty;

            // Each kind is formatted from the overlay's typed value using the field's camera
            // number style; a null Text value becomes empty.
            return field.Kind switch
            {
                ExifTagFieldKind.DateTime => DateTimeValueDisplay.FormatColumn(
                    ExifTagFields.GetDateTime(overlay.Exif, key)),
                ExifTagFieldKind.Integer => ImageTagFieldText.FormatIntegerColumn(
                    ExifTagFields.GetInteger(overlay.Exif, key), field.CameraNumberStyle),
                ExifTagFieldKind.Rational => ImageTagFieldText.FormatRationalColumn(
                    ExifTagFields.GetRational(overlay.Exif, key), field.CameraNumberStyle),
                ExifTagFieldKind.Text => ExifTagFields.GetText(overlay.Exif, key) ?? string.Empty,
                _ => throw new ArgumentOutOfRangeException(nameof(key), field.Kind, "Unrecognized EXIF field kind.")
            };
        }

        // Reached for non-JPEG files or a block marked Unreadable; the key is translated to the
        // extractor's field, so Comment reads Description, for example.
        return ExifDataFormatting.Format(exif, MetadataExtractorField(key));
    }

    public static DateTime? GetDateTaken(ImageTagOverlay overlay, ExifData? exif)
        => GetDateTime(overlay, exif, nameof(ExifTagBlock.DateTaken));

    public static DateTime? GetDateTime(ImageTagOverlay overlay, ExifData? exif, string key)
    {
        ArgumentNullException.ThrowIfNull(overlay);
        // Only DateTime-kind keys pass this check, so WindowsRating never reaches the extractor
        // mapping here.
        if (!ExifTagFields.TryGet(key, out var field) || field.Kind != ExifTagFieldKind.DateTime)
            throw new ArgumentException($"Unrecognized EXIF datetime field '{key}'.", nameof(key));

        if (UseOverlay(overlay))
            return OverlayDate(overlay, key);

        return ExifDataFormatting.GetDate(exif, MetadataExtractorField(key));
    }

    public static int? GetInteger(ImageTagOverlay overlay, ExifData? exif, string key)
    {
        ArgumentNullException.ThrowIfNull(overlay);
        if (!ExifTagFields.TryGet(key, out var field) || field.Kind != ExifTagFieldKind.Integer)
            throw new ArgumentException($"Unrecognized EXIF integer field '{key}'.", nameof(key));

        // WindowsRating has no extractor mapping, so off the overlay path it returns null.
        if (SkipMetadataExtractorFallback(overlay, key))
            return null;

        if (UseOverlay(overlay))
            return overlay.Exif is null ? null : ExifTagFields.GetInteger(overlay.Exif, key);

        // The extractor value comes back as text and is parsed with the field's label, bounds and
        // number style; text that fails to parse gives null.
        return TryParseInteger(ExifDataFormatting.Format(exif, MetadataExtractorField(key)), field);
    }

    public static ExifRational? GetRational(ImageTagOverlay overlay, ExifData? exif, string key)
    {
        ArgumentNullException.ThrowIfNull(overlay);
        if (!ExifTagFields.TryGet(key, out var field) || field.Kind != ExifTagFieldKind.Rational)
            throw new ArgumentException($"Unrecognized EXIF rational field '{key}'.", nameof(key));

        if (UseOverlay(overlay))
            return overlay.Exif is null ? null : ExifTagFields.GetRational(overlay.Exif, key);

        return TryParseRational(ExifDataFormatting.Format(exif, MetadataExtractorField(key)), field);
    }

    private static DateTime? OverlayDate(ImageTagOverlay overlay, string key) =>
        overlay.Exif is null ? null : ExifTagFields.GetDateTime(overlay.Exif, key);

    /// <summary>
    /// A JPEG with a null Exif still takes the overlay path, because the property pattern only
    /// matches a non-null block: Jpeg with null gives true, Jpeg with Unreadable gives false, and
    /// any other file kind gives false.
    /// </summary>
    private static bool UseOverlay(ImageTagOverlay overlay) =>
        overlay.FileKind == ImageTagFileKind.Jpeg
        && overlay.Exif is not { Unreadable: true };

    private static bool SkipMetadataExtractorFallback(ImageTagOverlay overlay, string key)
        => key == nameof(ExifTagBlock.WindowsRating) && !UseOverlay(overlay);

    /// <summary>
    /// Maps ExifTagBlock property names to extractor fields; keys without a case here, such as
    /// WindowsRating, throw ArgumentException.
    /// </summary>
    private static ExifPropertyField MetadataExtractorField(string key) => key switch
    {
        nameof(ExifTagBlock.Artist) => ExifPropertyField.Artist,
        nameof(ExifTagBlock.Copyright) => ExifPropertyField.Copyright,
        nameof(ExifTagBlock.DateTaken) => ExifPropertyField.DateTaken,
        nameof(ExifTagBlock.DateTime) => ExifPropertyField.DateTime,
        nameof(ExifTagBlock.DateTimeDigitized) => ExifPropertyField.DateTimeDigitized,
        nameof(ExifTagBlock.Comment) => ExifPropertyField.Description,
        nameof(ExifTagBlock.WindowsTitle) => ExifPropertyField.Title,
        nameof(ExifTagBlock.WindowsSubject) => ExifPropertyField.Subject,
        nameof(ExifTagBlock.WindowsAuthor) => ExifPropertyField.Author,
        nameof(ExifTagBlock.WindowsKeywords) => ExifPropertyField.Keywords,
        nameof(ExifTagBlock.WindowsComments) => ExifPropertyField.Comments,
        nameof(ExifTagBlock.Model) => ExifPropertyField.Model,
        nameof(ExifTagBlock.Software) => ExifPropertyField.Software,
        nameof(ExifTagBlock.ImageNumber) => ExifPropertyField.ImageNumber,
        nameof(ExifTagBlock.Exposure) => ExifPropertyField.Exposure,
        nameof(ExifTagBlock.FNumber) => ExifPropertyField.FNumber,
        nameof(ExifTagBlock.Iso) => ExifPropertyField.Iso,
        nameof(ExifTagBlock.FocalLength) => ExifPropertyField.FocalLength,
        nameof(ExifTagBlock.FocalLength35mm) => ExifPropertyField.FocalLength35mm,
        _ => throw new ArgumentException($"Unrecognized EXIF field '{key}'.", nameof(key))
    };

    private static int? TryParseInteger(string text, ExifTagField field)
    {
        // Empty text stands for an absent value, so null is returned before any parse is tried.
        if (text.Length == 0)
            return null;

        try
        {
            return ImageTagFieldText.ParseInteger(
                text,
                field.Label,
                field.IntegerMin,
                field.IntegerMax,
                field.CameraNumberStyle);
        }
        catch (ArgumentException)
        {
            // Only ArgumentException and its subclasses count as a parse failure; other exceptions
            // reach the caller.
            return null;
        }
    }

    private static ExifRational? TryParseRational(string text, ExifTagField field)
    {
        if (text.Length == 0)
            return null;

        try
        {
            return ImageTagFieldText.ParseRational(text, field.Label, field.CameraNumberStyle);
        }
        catch (ArgumentException)
        {
            // Same failure rule as TryParseInteger; rationals take no bounds.
            return null;
        }
    }
}
