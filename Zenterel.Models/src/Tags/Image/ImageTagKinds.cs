namespace Zenterel.Models.Tags.Image;

/// <summary>The image metadata containers the tag overlay models, in stable order.</summary>
public enum ImageTagBlockKind
{
    Exif,
    Xmp,
    JpegComment,
    PngText,
    GifComment,
}

public enum ExifTagFieldKind
{
    Text,
    DateTime,
    Integer,
    Rational,
}

/// <summary>How an EXIF rational is shown and parsed (exposure "1/250", f-number "f/2.8", focal length "50 mm").</summary>
public enum ExifCameraNumberStyle
{
    None,
    Exposure,
    FNumber,
    Millimetres,
}

/// <summary>An unsigned EXIF RATIONAL value.</summary>
public readonly record struct ExifRational(uint Numerator, uint Denominator)
{
    public double ToDouble() => Denominator == 0 ? 0d : (double)Numerator / Denominator;
}

public static class DateTakenOverlayRead
{
    /// <summary>
    /// The first present Date Taken slot of the overlay (in catalog order), else the date the metadata reader found.
    /// </summary>
    public static DateTime? TryGet(ImageTagOverlay overlay, DateTime? metadataExtractorDateTaken = null)
    {
        ArgumentNullException.ThrowIfNull(overlay);
        foreach (ImageTagFieldSlot slot in ImageTagFields.For(ImageTagField.DateTaken).Slots)
        {
            if (ImageTagFieldSlotIo.GetDateTaken(overlay, slot) is { } value)
            {
                return value;
            }
        }

        return metadataExtractorDateTaken;
    }
}

public static partial class ImageTagFieldSlotIo
{
    private static bool _IsDatePresent(ImageTagOverlay overlay, ImageTagFieldSlot slot) =>
        _ReadDate(overlay, slot, parsePngStrict: false) is not null;
}

public static partial class XmpTagFields
{
    /// <summary>True when the block holds a value for <paramref name="field"/>.</summary>
    public static bool IsSet(XmpTagBlock block, XmpTagField field)
    {
        ArgumentNullException.ThrowIfNull(block);
        ArgumentNullException.ThrowIfNull(field);

        return field.Kind switch
        {
            XmpTagFieldKind.DateTaken => GetDateTaken(block, field.Key) is not null,
            XmpTagFieldKind.Rating => GetRating(block, field.Key) is not null,
            _ => GetText(block, field.Key) is not null,
        };
    }
}
