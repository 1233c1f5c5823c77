/*
 * Reads all metadata directories of an image in one MetadataExtractor pass and derives two results
 * from them. The pixel size comes from the first directory type, in a fixed order, that has both
 * width and height. EXIF values come from the first IFD0, SubIFD and GPS directories. Camera
 * folder and file numbers are decoded from Canon maker notes, or failing that from Nikon ones.
 * Only MetadataExtractor's processing errors are wrapped, as InvalidOperationException.
 */
using System.Globalization;

using MetadataExtractor;
using MetadataExtractor.Formats.Bmp;
using MetadataExtractor.Formats.Exif;
using MetadataExtractor.Formats.Exif.Makernotes;
using MetadataExtractor.Formats.Gif;
using MetadataExtractor.Formats.Jpeg;
using MetadataExtractor.Formats.Png;
using MetadataExtractor.Formats.WebP;

using Zenterel.Metadata.Image.CameraFileNumber;
using Zenterel.Models.Media;
using Zenterel.Utils;

namespace Zenterel.Metadata.Image;

/// <summary>The pixel size and EXIF values of one image file, read in one pass.</summary>
public sealed record ImageFileSnapshot(ImageProperties Image, ExifData Exif);

/// <summary>Reads image size and EXIF values with MetadataExtractor (camera file numbers from Canon/Nikon maker notes).</summary>
public static class ImageFileReader
{
    /// <summary>
    /// Tag ids read beyond MetadataExtractor's named constants: the Xp fields from IFD0, the image
    /// number from SubIFD or IFD0, and the maker-note entries from Canon and Nikon directories.
    /// </summary>
    private const int XpTitle = 0x9C9B, XpComment = 0x9C9C, XpAuthor = 0x9C9D, XpKeywords = 0x9C9E, XpSubject = 0x9C9F;
    private const int ImageNumberTag = 0x9211;
    private const int CanonCameraInfo = 0x000D, CanonFileInfo = 0x0093, NikonFileInfo = 0x00B8;

    public static ImageFileSnapshot Read(string absolutePath)
    {
        absolutePath.RequireExistingRegularFile();
        IReadOnlyList<MetadataExtractor.Directory> directories;
        try
        {
            // Only ImageProcessingException is wrapped below; I/O and access errors propagate as
            // they are.
            directories = ImageMetadataReader.ReadMetadata(absolutePath);
        }
        catch (ImageProcessingException e)
        {
            throw new InvalidOperationException($"Cannot read image metadata of '{absolutePath}': {e.Message}", e);
        }

        return new ImageFileSnapshot(_ReadSize(directories), _ReadExif(directories));
    }

    private static ImageProperties _ReadSize(IReadOnlyList<MetadataExtractor.Directory> directories)
    {
        (Type Directory, int Width, int Height)[] sources =
        [
            (typeof(JpegDirectory), JpegDirectory.TagImageWidth, JpegDirectory.TagImageHeight),
            (typeof(PngDirectory), PngDirectory.TagImageWidth, PngDirectory.TagImageHeight),
            (typeof(GifHeaderDirectory), GifHeaderDirectory.TagImageWidth, GifHeaderDirectory.TagImageHeight),
            (typeof(BmpHeaderDirectory), BmpHeaderDirectory.TagImageWidth, BmpHeaderDirectory.TagImageHeight),
            (typeof(WebPDirectory), WebPDirectory.TagImageWidth, WebPDirectory.TagImageHeight),
            (typeof(ExifSubIfdDirectory), ExifDirectoryBase.TagExifImageWidth, ExifDirectoryBase.TagExifImageHeight),
            (typeof(ExifIfd0Directory), ExifDirectoryBase.TagImageWidth, ExifDirectoryBase.TagImageHeight),
        ];
        // Container headers come before EXIF, so a JPEG's frame size wins over the dimensions
        // stored in EXIF. If none of the sources has both values, the default ImageProperties is
        // returned.
        foreach ((Type type, int widthTag, int heightTag) in sources)
        {
            // Types are matched exactly, not by inheritance, and only the first directory of each
            // type is tried. A directory with a width but no height is skipped in favor of the
            // next source.
            MetadataExtractor.Directory? directory = directories.FirstOrDefault(d => d.GetType() == type);
            if (directory is not null && directory.TryGetInt32(widthTag, out int width) && directory.TryGetInt32(heightTag, out int height))
            {
                return new ImageProperties { Width = width, Height = height };
            }
        }

        return new ImageProperties();
    }

    private static ExifData _ReadExif(IReadOnlyList<MetadataExtractor.Directory> directories)
    {
        ExifIfd0Directory? ifd0 = directories.OfType<ExifIfd0Directory>().FirstOrDefault();
        ExifSubIfdDirectory? sub = directories.OfType<ExifSubIfdDirectory>().FirstOrDefault();
        GpsDirectory? gps = directories.OfType<GpsDirectory>().FirstOrDefault();
        // Without any IFD0, SubIFD or GPS directory, maker notes are not examined, so camera
        // numbers stay empty too.
        if (ifd0 is null && sub is null && gps is null)
        {
            return new ExifData();
        }

        GeoLocation? location = gps?.GetGeoLocation();
        string? make = _Text(ifd0, ExifDirectoryBase.TagMake);
        string? model = _Text(ifd0, ExifDirectoryBase.TagModel);
        (int DirectoryNumber, int FileNumber)? cameraNumber = _CameraFileNumber(directories, model);

        return new ExifData
        {
            Make = make,
            Model = model,
            Software = _Text(ifd0, ExifDirectoryBase.TagSoftware),
            Artist = _Text(ifd0, ExifDirectoryBase.TagArtist),
            Copyright = _Text(ifd0, ExifDirectoryBase.TagCopyright),
            Description = _Text(ifd0, ExifDirectoryBase.TagImageDescription),
            Title = _Text(ifd0, XpTitle),
            Subject = _Text(ifd0, XpSubject),
            Author = _Text(ifd0, XpAuthor),
            Keywords = _Text(ifd0, XpKeywords),
            Comments = _Text(ifd0, XpComment),
            DateTaken = _Date(sub, ExifDirectoryBase.TagDateTimeOriginal),
            DateTime = _Date(ifd0, ExifDirectoryBase.TagDateTime),
            DateTimeDigitized = _Date(sub, ExifDirectoryBase.TagDateTimeDigitized),
            ImageNumber = _Text(sub, ImageNumberTag) ?? _Text(ifd0, ImageNumberTag),
            Exposure = _Text(sub, ExifDirectoryBase.TagExposureTime),
            FNumber = _Text(sub, ExifDirectoryBase.TagFNumber),
            Iso = _Text(sub, ExifDirectoryBase.TagIsoEquivalent),
            FocalLength = _Text(sub, ExifDirectoryBase.TagFocalLength),
            FocalLength35mm = _Text(sub, ExifDirectoryBase.Tag35MMFilmEquivFocalLength),
            GpsLatitude = location?.Latitude,
            GpsLongitude = location?.Longitude,
            CameraFolderNumber = cameraNumber?.DirectoryNumber.ToString(CultureInfo.InvariantCulture),
            CameraFileNumber = cameraNumber?.FileNumber.ToString("D4", CultureInfo.InvariantCulture),
        };
    }

    private static (int DirectoryNumber, int FileNumber)? _CameraFileNumber(
        IReadOnlyList<MetadataExtractor.Directory> directories, string? model)
    {
        // When a Canon maker note exists, the Nikon note is never read. Canon's file-info entry is
        // tried first, and its camera-info entry only when the first gives null.
        if (directories.OfType<CanonMakernoteDirectory>().FirstOrDefault() is { } canon)
        {
            return (canon.GetObject(CanonFileInfo) is { } fileInfo
                    ? CanonCameraFileNumber.TryReadPackedFileInfo(model, _Words(fileInfo))
                    : null)
                ?? (canon.GetObject(CanonCameraInfo) is { } cameraInfo
                    ? CanonCameraFileNumber.TryReadCameraInfo(model, _Bytes(cameraInfo))
                    : null);
        }

        // Only the first Nikon type-2 maker-note directory is consulted, through its file-info
        // entry.
        return directories.OfType<NikonType2MakernoteDirectory>().FirstOrDefault()?.GetObject(NikonFileInfo) is { } nikon
            ? NikonCameraFileNumber.TryReadFileInfo(_Bytes(nikon))
            : null;
    }

    // Maker-note arrays come back typed by their TIFF format; both decoders want the raw numbers.
    private static ushort[] _Words(object value) => value switch
    {
        ushort[] words => words,
        short[] shorts => [.. shorts.Select(s => unchecked((ushort)s))],
        int[] ints => [.. ints.Select(i => unchecked((ushort)i))],
        uint[] uints => [.. uints.Select(i => unchecked((ushort)i))],
        _ => [],
    };

    /// <summary>
    /// sbyte -1 becomes 255. Any other type yields an empty array.
    /// </summary>
    private static byte[] _Bytes(object value) => value switch
    {
        byte[] bytes => bytes,
        sbyte[] sbytes => [.. sbytes.Select(b => unchecked((byte)b))],
        _ => [],
    };

    /// <summary>
    /// Uses the tag's formatted description rather than its raw value, then normalizes it. An
    /// absent tag or directory gives null.
    /// </summary>
    private static string? _Text(MetadataExtractor.Directory? directory, int tag) =>
        directory is not null && directory.ContainsTag(tag) ? directory.GetDescription(tag).NormalizeMetadataText() : null;

    /// <summary>
    /// A missing directory, missing tag or unparsable date gives null.
    /// </summary>
    private static DateTime? _Date(MetadataExtractor.Directory? directory, int tag) =>
        directory is not null && directory.TryGetDateTime(tag, out DateTime value) ? value : null;
}
