using MetadataExtractor;
using MetadataExtractor.Formats.Exif;

namespace Zenterel.Metadata.Image;

/// <summary>Reads an image's EXIF date taken (DateTimeOriginal) straight from disk.</summary>
public static class DateTakenDiskReader
{
    /// <summary>The date taken, or null when the file is missing, unreadable or has none.</summary>
    public static DateTime? TryRead(string absolutePath)
    {
        if (!File.Exists(absolutePath))
        {
            return null;
        }

        try
        {
            return ImageMetadataReader.ReadMetadata(absolutePath).OfType<ExifSubIfdDirectory>()
                .Select(d => d.TryGetDateTime(ExifDirectoryBase.TagDateTimeOriginal, out DateTime taken) ? taken : (DateTime?)null)
                .FirstOrDefault(taken => taken.HasValue);
        }
        catch (Exception e) when (e is ImageProcessingException or IOException or UnauthorizedAccessException)
        {
            return null;
        }
    }
}
