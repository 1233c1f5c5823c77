using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ExifLibrary;
using Zenterel.Models.Tags.Image;
using Zenterel.Utils;

namespace Zenterel.Metadata.Image.Tags;

/// <summary>
/// Reads and writes the owned <see cref="ExifTagBlock"/> through ExifLibNet, mapping each
/// <see cref="ExifTagFields"/> key to one TIFF-space tag and setting or removing it. Entries the
/// edit did not touch are carried through byte-for-byte from the original file.
/// </summary>
public static class ExifPacketIo
{
    /// <summary>ExifLibNet's tag for the GIF comment extension block.</summary>
    private const ExifTag _GifCommentTag = (ExifTag)1000000;

    /// <summary>Reads the owned <see cref="ExifTagBlock"/> from <paramref name="fileBytes"/> (a
    /// whole JPEG/TIFF file). The singleton "GIF comment" extension block is deliberately not
    /// carried here; see <see cref="ReadGifComment" /> for that single separate field.</summary>
    public static ExifTagBlock? Read(byte[] fileBytes)
    {
        ArgumentNullException.ThrowIfNull(fileBytes);
        ImageFile image;
        try
        {
            image = ImageFile.FromBuffer(fileBytes);
        }
        catch (Exception ex) when (_IsExifOpenFailure(ex))
        {
            // A file ExifLibNet cannot open carries no readable EXIF block; mark it unreadable
            // rather than throwing.
            return new ExifTagBlock { Unreadable = true };
        }

        return _Map(image);
    }

    /// <summary>Reads a GIF's singleton comment extension block, or null if there is none or the
    /// file is unreadable by ExifLibNet.</summary>
    public static string? ReadGifComment(byte[] fileBytes)
    {
        ArgumentNullException.ThrowIfNull(fileBytes);
        try
        {
            return ImageFile.FromBuffer(fileBytes).Properties.Get(_GifCommentTag)?.Value?.ToString()?.TrimmedOrNull();
        }
        catch (Exception ex) when (_IsExifOpenFailure(ex))
        {
            return null;
        }
    }

    /// <summary>Writes <paramref name="preview"/> onto <paramref name="jpegBytes"/> (a whole JPEG
    /// file) and returns the resulting bytes. If the two blocks are equal, <paramref
    /// name="jpegBytes"/> is returned unchanged (the caller may pass the same instance). A null
    /// <paramref name="preview"/> removes the EXIF segment.</summary>
    public static byte[] Apply(byte[] jpegBytes, ExifTagBlock? original, ExifTagBlock? preview)
    {
        ArgumentNullException.ThrowIfNull(jpegBytes);
        if (Equals(original, preview)) return jpegBytes;
        if (preview is null) return JpegSegments.RemoveExifApp1(jpegBytes);

        // No EXIF before and nothing to write: the file stays as it is.
        if (original is null && preview.IsEmpty()) return jpegBytes;

        // A block read from a file ExifLibNet could not open cannot be written back.
        if (preview.Unreadable || original?.Unreadable == true)
            throw new InvalidOperationException("Cannot write EXIF on a file ExifLibNet cannot open.");

        ImageFile image;
        try
        {
            image = ImageFile.FromBuffer(jpegBytes);
        }
        catch (Exception ex) when (_IsExifOpenFailure(ex))
        {
            throw new InvalidOperationException("Cannot write EXIF on a file ExifLibNet cannot open.", ex);
        }

        foreach (var field in ExifTagFields.All)
        {
            var tag = _LibTag(field);
            switch (field.Kind)
            {
                case ExifTagFieldKind.DateTime:
                    _PatchDateTime(image, tag, original is null ? null : ExifTagFields.GetDateTime(original, field.Key), ExifTagFields.GetDateTime(preview, field.Key));
                    break;
                case ExifTagFieldKind.Integer:
                    var origInt = original is null ? null : ExifTagFields.GetInteger(original, field.Key);
                    var newInt = ExifTagFields.GetInteger(preview, field.Key);
                    if (field.Key == nameof(ExifTagBlock.WindowsRating))
                        _PatchWindowsRating(image, origInt, newInt);
                    else
                        _PatchInteger(image, tag, origInt, newInt);
                    break;
                case ExifTagFieldKind.Rational:
                    _PatchRational(image, tag, original is null ? null : ExifTagFields.GetRational(original, field.Key), ExifTagFields.GetRational(preview, field.Key));
                    break;
                case ExifTagFieldKind.Text:
                    var origAscii = original is null ? null : ExifTagFields.GetText(original, field.Key);
                    _PatchString(image, tag, origAscii, ExifTagFields.GetText(preview, field.Key));
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(field), field.Kind, "Unrecognized EXIF field kind.");
            }
        }

        // Entries the edit did not touch are written back with the original file's raw bytes.
        _RestoreUneditedEntries(jpegBytes, image, original, preview);

        // The IFD pointer tags are moved to the end of the property list before saving.
        _AppendIfdPointersLast(image);

        var ms = new MemoryStream();
        try
        {
            image.Save(ms);
            return MakerNoteOffsetFix.ApplyIfMoved(jpegBytes, ms.ToArray());
        }
        finally
        {
            ms.Dispose();
        }
    }

    /// <summary>Writes <paramref name="preview"/> as (or removes) the GIF's singleton comment
    /// extension block and returns the resulting bytes; only GIF carries this field.</summary>
    public static byte[] ApplyGifComment(byte[] gifBytes, string? original, string? preview)
    {
        ArgumentNullException.ThrowIfNull(gifBytes);
        if (string.Equals(original, preview, StringComparison.Ordinal)) return gifBytes;

        ImageFile image;
        try
        {
            image = ImageFile.FromBuffer(gifBytes);
        }
        catch (Exception ex) when (_IsExifOpenFailure(ex))
        {
            throw new InvalidOperationException("Cannot write a GIF comment on a file ExifLibNet cannot open.", ex);
        }

        if (preview is null)
        {
            image.Properties.Remove(_GifCommentTag);
        }
        else
        {
            var terminator = (image as GIFFile)?.Blocks.OfType<GIFTerminator>().FirstOrDefault() ?? new GIFTerminator();
            image.Properties.Set(new GIFComment(_GifCommentTag, preview, terminator));
        }

        var ms = new MemoryStream();
        try
        {
            image.Save(ms);
            return ms.ToArray();
        }
        finally
        {
            ms.Dispose();
        }
    }

    private static void _PatchString(ImageFile image, ExifTag tag, string? original, string? preview)
    {
        if (string.Equals(original, preview, StringComparison.Ordinal)) return;
        if (preview is null) image.Properties.Remove(tag);
        else image.Properties.Set(tag, preview);
    }

    private static void _PatchDateTime(ImageFile image, ExifTag tag, DateTime? original, DateTime? preview)
    {
        if (original == preview) return;
        if (preview is null) image.Properties.Remove(tag);
        else image.Properties.Set(tag, DateTime.SpecifyKind(preview.Value, DateTimeKind.Unspecified));
    }

    private static void _PatchWindowsRating(ImageFile image, int? originalStars, int? previewStars)
    {
        if (originalStars == previewStars) return;

        // Windows rating tags in IFD0: 0x4746 gets the star count, 0x4749 the stored (percent) value.
        var starsTag = (ExifTag)(TiffIfd.IfdZeroth + WindowsPhotoRating.TiffTag);
        var percentTag = (ExifTag)(TiffIfd.IfdZeroth + WindowsPhotoRating.PercentTiffTag);
        if (previewStars is null or 0)
        {
            image.Properties.Remove(starsTag);
            image.Properties.Remove(percentTag);
        }
        else
        {
            var storedPercent = (ushort)WindowsPhotoRating.ToStored(previewStars.Value);
            image.Properties.Set(starsTag, (ushort)previewStars.Value);
            image.Properties.Set(percentTag, storedPercent);
        }
    }

    private static void _PatchInteger(ImageFile image, ExifTag tag, int? original, int? preview)
    {
        if (original == preview) return;
        if (preview is null) image.Properties.Remove(tag);
        else image.Properties.Set(tag, (uint)preview.Value);
    }

    private static void _PatchRational(ImageFile image, ExifTag tag, ExifRational? original, ExifRational? preview)
    {
        if (original == preview) return;
        if (preview is null) image.Properties.Remove(tag);
        else image.Properties.Set(new ExifURational(tag, preview.Value.Numerator, preview.Value.Denominator));
    }

    /// <summary>The ExifLibNet tag for <paramref name="field"/>'s key. Exhaustive switch
    /// (<see cref="ArgumentOutOfRangeException"/> on an unregistered key), so any new
    /// <see cref="ExifTagFields.All"/> entry needs one added there too.</summary>
    private static ExifTag _LibTag(ExifTagField field) => field.Key switch
    {
        nameof(ExifTagBlock.Artist) => ExifTag.Artist,
        nameof(ExifTagBlock.Copyright) => ExifTag.Copyright,
        nameof(ExifTagBlock.DateTaken) => ExifTag.DateTimeOriginal,
        nameof(ExifTagBlock.DateTime) => ExifTag.DateTime,
        nameof(ExifTagBlock.DateTimeDigitized) => ExifTag.DateTimeDigitized,
        nameof(ExifTagBlock.Comment) => ExifTag.ImageDescription,
        nameof(ExifTagBlock.WindowsTitle) => ExifTag.WindowsTitle,
        nameof(ExifTagBlock.WindowsSubject) => ExifTag.WindowsSubject,
        nameof(ExifTagBlock.WindowsAuthor) => ExifTag.WindowsAuthor,
        nameof(ExifTagBlock.WindowsKeywords) => ExifTag.WindowsKeywords,
        nameof(ExifTagBlock.WindowsComments) => ExifTag.WindowsComment,
        nameof(ExifTagBlock.WindowsRating) => (ExifTag)(TiffIfd.IfdZeroth + field.TiffTagType),
        nameof(ExifTagBlock.Model) => ExifTag.Model,
        nameof(ExifTagBlock.Software) => ExifTag.Software,
        nameof(ExifTagBlock.ImageNumber) => (ExifTag)(TiffIfd.IfdExif + field.TiffTagType),
        nameof(ExifTagBlock.Exposure) => ExifTag.ExposureTime,
        nameof(ExifTagBlock.FNumber) => ExifTag.FNumber,
        nameof(ExifTagBlock.Iso) => ExifTag.ISOSpeedRatings,
        nameof(ExifTagBlock.FocalLength) => ExifTag.FocalLength,
        nameof(ExifTagBlock.FocalLength35mm) => ExifTag.FocalLengthIn35mmFilm,
        _ => throw new ArgumentOutOfRangeException(nameof(field), field.Key, "Unrecognized EXIF field."),
    };

    /// <summary>
    /// Replaces every non-pointer entry of the original file's primary IFDs that the edit did not
    /// change with a <see cref="RawExifProperty"/> carrying the entry's exact captured bytes, so
    /// ExifLibNet does not re-encode values it was never asked to change. Skipped when the image
    /// is not a JPEG, its EXIF cannot be read, or the byte orders disagree.
    /// </summary>
    private static void _RestoreUneditedEntries(byte[] jpegBytes, ImageFile image, ExifTagBlock? original, ExifTagBlock preview)
    {
        if (image is not JPEGFile jpeg || !TiffIfd.TryReadJpegExif(jpegBytes, out var tiff))
        {
            return;
        }

        if ((jpeg.ByteOrder == BitConverterEx.ByteOrder.LittleEndian) != tiff.LittleEndian)
        {
            return;
        }

        var editedTags = new HashSet<int>();
        if (original is not null)
        {
            foreach (var differingTag in ExifTagFields.DifferingTiffTagTypes(original, preview))
                editedTags.Add(differingTag);
        }

        foreach (var (location, entry) in TiffIfd.ReadPrimaryIfds(tiff))
        {
            if (TiffIfd.IsPointerTag(entry.Tag)) continue;
            if (editedTags.Contains(entry.Tag)) continue;

            var carried = TiffIfd.ToSystemEndian(entry.Type, entry.Data, tiff.LittleEndian);
            var libTag = (ExifTag)(location + entry.Tag);
            image.Properties.Set(new RawExifProperty(libTag, new ExifInterOperability(entry.Tag, (InterOpType)entry.Type, entry.Count, (byte[])carried.Clone())));
        }
    }

    /// <summary>The IFD pointer tags moved to the end of the property list before saving.</summary>
    private static readonly ExifTag[] _IfdPointerTags =
    [
        ExifTag.EXIFIFDPointer,        // 0x8769
        ExifTag.GPSIFDPointer,        // 0x8825
        ExifTag.InteroperabilityIFDPointer // 0xA005
    ];

    /// <summary>Removes and re-adds each present IFD pointer tag so it comes last.</summary>
    private static void _AppendIfdPointersLast(ImageFile image)
    {
        foreach (var tag in _IfdPointerTags)
        {
            var prop = image.Properties.Get(tag);
            if (prop is null) continue;
            image.Properties.Remove(prop);
            image.Properties.Add(prop);
        }
    }

    /// <summary>Maps every <see cref="ExifTagFields.All"/> field from <paramref name="image"/>
    /// into a new <see cref="ExifTagBlock"/>.</summary>
    private static ExifTagBlock _Map(ImageFile image)
    {
        var block = new ExifTagBlock();
        foreach (var field in ExifTagFields.All)
        {
            var tag = _LibTag(field);
            block = field.Kind switch
            {
                ExifTagFieldKind.DateTime => ExifTagFields.WithDateTime(block, field.Key, _ReadDateTime(image, tag)),
                ExifTagFieldKind.Integer => ExifTagFields.WithInteger(block, field.Key, _ReadMappedInteger(image, tag, field.Key)),
                ExifTagFieldKind.Rational => ExifTagFields.WithRational(block, field.Key, _ReadRational(image, tag)),
                ExifTagFieldKind.Text => ExifTagFields.WithText(block, field.Key, _ReadString(image, tag)),
                _ => throw new ArgumentOutOfRangeException(nameof(field), field.Kind, "Unrecognized EXIF field kind."),
            };
        }

        return block;
    }

    private static string? _ReadString(ExifLibrary.ImageFile image, ExifLibrary.ExifTag tag) =>
        image.Properties.Get(tag)?.Value?.ToString()?.TrimmedOrNull();

    private static DateTime? _ReadDateTime(ExifLibrary.ImageFile image, ExifLibrary.ExifTag tag)
    {
        var value = image.Properties.Get(tag);
        return value is ExifLibrary.ExifDateTime dt
            ? DateTime.SpecifyKind(dt.Value, DateTimeKind.Unspecified)
            : value?.Value is DateTime raw ? DateTime.SpecifyKind(raw, DateTimeKind.Unspecified) : null;
    }

    private static int? _ReadMappedInteger(ExifLibrary.ImageFile image, ExifLibrary.ExifTag tag, string key)
    {
        var libInt = _ReadInteger(image, tag);
        // The Windows rating tag (0x4746) holds the star count; 0 is unrated.
        return key == nameof(ExifTagBlock.WindowsRating) && libInt is not > 0 ? null : libInt;
    }

    private static int? _ReadInteger(ExifLibrary.ImageFile image, ExifLibrary.ExifTag tag)
    {
        var prop = image.Properties.Get(tag);
        if (prop is null) return null;
        int parsed;
        if (prop.Value is int i) return i >= 0 ? i : null;
        if (prop.Value is uint u) return u is <= int.MaxValue ? (int)u : null;
        if (prop.Value is short s) return s < 0 ? null : s;
        if (prop.Value is ushort us) return us;
        if (prop.Value is long l) return l is >= 0 and <= int.MaxValue ? (int)l : null;
        if (prop.Value is ulong ul) return ul is <= int.MaxValue ? (int)ul : null;
        if (prop.Value is byte b) return b;
        return prop.Value is string str && int.TryParse(str, NumberStyles.None, CultureInfo.InvariantCulture, out parsed) && parsed >= 0 ? parsed : null;
    }

    private static ExifRational? _ReadRational(ExifLibrary.ImageFile image, ExifLibrary.ExifTag tag)
    {
        var prop = image.Properties.Get(tag);
        if (prop is ExifLibrary.ExifURational r && r is { Value.Denominator: not 0, Value.Numerator: > 0 })
            return new ExifRational(r.Value.Numerator, r.Value.Denominator);

        // Any other property whose value is an unsigned fraction is accepted as well.
        return prop?.Value is ExifLibrary.MathEx.UFraction32 f && f.Denominator != 0 && f.Numerator > 0
            ? new ExifRational(f.Numerator, f.Denominator)
            : null;
    }

    private static bool _IsExifOpenFailure(Exception ex) => ex is ExifLibrary.NotValidImageFileException
        or ExifLibrary.NotValidJPEGFileException
        or ExifLibrary.NotValidGIFFileException
        or ExifLibrary.NotValidPNGFileException
        or ExifLibrary.NotValidTIFFileException
        or ExifLibrary.NotValidExifFileException
        or ExifLibrary.UnknownImageFormatException
        or ArgumentException
        or InvalidDataException
        or IOException
        or UnauthorizedAccessException;

    /// <summary>An <see cref="ExifLibrary.ExifProperty"/> carrying an entry's exact raw TIFF
    /// type, count and payload as its <see cref="ExifLibrary.ExifInterOperability"/>; its value
    /// is the raw data and cannot be changed.</summary>
    private sealed class RawExifProperty : ExifLibrary.ExifProperty
    {
        private readonly ExifLibrary.ExifInterOperability _interop;
        public RawExifProperty(ExifLibrary.ExifTag tag, ExifLibrary.ExifInterOperability interop) : base(tag) => _interop = interop;
        protected override object? _Value { get => _interop.Data; set { } }
        public override ExifLibrary.ExifInterOperability Interoperability => _interop;
    }
}
