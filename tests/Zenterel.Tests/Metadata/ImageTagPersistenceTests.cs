/*
 * Round-trips image tags through ImageTagPersistence for JPEG, PNG and GIF samples. Each test
 * reads the file's overlay, clones it, sets fields by block kind, calls Apply with both the
 * original and the edited overlay, and reads the file again. The JPEG test also checks the raw COM
 * segments and EXIF rating tags with MetadataExtractor. The PNG test uses the
 * MutateTempBeforeGuardForTests hook to alter the temp copy so the write guard refuses. The
 * maker-note test builds whole EXIF blocks byte by byte, so every offset matches where its bytes
 * land.
 */
using System.Buffers.Binary;
using System.IO.Hashing;
using System.Text;

using MetadataExtractor;
using MetadataExtractor.Formats.Exif;
using Zenterel.Metadata.Image;
using Zenterel.Metadata.Image.Tags;
using Zenterel.Models.Tags.Image;

namespace Zenterel.Tests.Metadata;

public class ImageTagPersistenceTests
{
    [Fact]
    public void JpegExifXmpAndCommentAreWrittenAndReadBack()
    {
        using var files = new SampleFiles();
        byte[] jpeg = SampleFiles.Jpeg();
        // Two COM segments are inserted right after the first two bytes of the sample, ahead of
        // the rest of the file.
        string path = files.Write("photo.jpg", [.. jpeg[..2], .. _Com("old"), .. _Com("kept"), .. jpeg[2..]]);

        ImageTagOverlay original = ImageTagPersistence.Read(path);
        ImageTagOverlay preview = original.Clone();
        ImageOverlayBlockFieldIo.SetField(preview, ImageTagBlockKind.Exif, ExifTagFields.Artist, "Ann Example");
        ImageOverlayBlockFieldIo.SetField(preview, ImageTagBlockKind.Exif, ExifTagFields.WindowsRating, "4");
        ImageOverlayBlockFieldIo.SetField(preview, ImageTagBlockKind.Exif, ExifTagFields.DateTaken, "2021-03-04 05:06:07");
        ImageOverlayBlockFieldIo.SetField(preview, ImageTagBlockKind.Xmp, XmpTagFields.Title, "Harbour");
        ImageOverlayBlockFieldIo.SetField(preview, ImageTagBlockKind.JpegComment, "Comment", "shot from the pier");
        ImageTagPersistence.Apply(path, original, preview);

        ImageTagOverlay reread = ImageTagPersistence.Read(path);
        Assert.Equal("Ann Example", reread.Exif?.Artist);
        Assert.Equal("Harbour", XmpTagFields.GetText(reread.Xmp!, XmpTagFields.Title));
        Assert.Equal("shot from the pier", reread.JpegComment?.Comment);
        // Only the first comment is replaced; the rating tag holds stars, the percent tag the Windows percent.
        Assert.Equal(["shot from the pier", "kept"], JpegSegments.List(File.ReadAllBytes(path))
            .Where(segment => segment.Marker == JpegSegments.Com).Select(segment => Encoding.UTF8.GetString(segment.Payload)));
        var ifd0 = ImageMetadataReader.ReadMetadata(path).OfType<ExifIfd0Directory>().Single();
        // The star rating reads back as 4 both from the overlay and from raw tag 0x4746, and tag
        // 0x4749 holds 75.
        Assert.Equal((4, 4, 75), (reread.Exif?.WindowsRating, ifd0.GetInt32(0x4746), ifd0.GetInt32(0x4749)));

        ImageFileSnapshot snapshot = ImageFileReader.Read(path);
        // The sample image is 1 by 1 pixel, and the tag edits must not change its size.
        Assert.Equal((1, 1), (snapshot.Image.Width, snapshot.Image.Height));
        Assert.Equal("Ann Example", snapshot.Exif?.Artist);
        // The date given as text above comes back as a DateTime from DateTakenDiskReader.
        Assert.Equal(new DateTime(2021, 3, 4, 5, 6, 7), DateTakenDiskReader.TryRead(path));
    }

    [Fact]
    public void PngTextAndXmpAreWrittenAndTheGuardRejectsStrayChanges()
    {
        using var files = new SampleFiles();
        string path = files.Write("picture.png", SampleFiles.Png());

        ImageTagOverlay original = ImageTagPersistence.Read(path);
        ImageTagOverlay preview = original.Clone();
        ImageOverlayBlockFieldIo.SetField(preview, ImageTagBlockKind.PngText, PngTextFields.Author, "Ann Example");
        ImageOverlayBlockFieldIo.SetField(preview, ImageTagBlockKind.Xmp, XmpTagFields.Keywords, "sea; boats");
        ImageTagPersistence.Apply(path, original, preview);

        ImageTagOverlay reread = ImageTagPersistence.Read(path);
        Assert.Equal("Ann Example", reread.PngText?.Author);
        Assert.Equal("sea; boats", XmpTagFields.GetText(reread.Xmp!, XmpTagFields.Keywords));

        // A tag nobody edited changes in the written copy: the guard refuses and the file stays as it was.
        byte[] before = File.ReadAllBytes(path);
        ImageTagOverlay edit = reread.Clone();
        ImageOverlayBlockFieldIo.SetField(edit, ImageTagBlockKind.PngText, PngTextFields.Title, "New title");
        // The hook runs on the temp copy before the guard compares it with the intended edit. An
        // added "Software" tEXt chunk is a change nobody asked for, so Apply must throw.
        ImageTagPersistence.MutateTempBeforeGuardForTests = tmp => File.WriteAllBytes(tmp, _WithTextChunk(File.ReadAllBytes(tmp), "Software", "other"));
        try
        {
            Assert.Throws<InvalidOperationException>(() => ImageTagPersistence.Apply(path, reread, edit));
        }
        finally
        {
            // The hook is static, so it is cleared in finally to keep it from affecting later
            // Apply calls.
            ImageTagPersistence.MutateTempBeforeGuardForTests = null;
        }

        // Byte-for-byte equal: the refused Apply left the original file untouched.
        Assert.Equal(before, File.ReadAllBytes(path));
    }

    [Fact]
    public void GifCommentIsWrittenAndReadBack()
    {
        using var files = new SampleFiles();
        string path = files.Write("anim.gif", SampleFiles.Gif());

        ImageTagOverlay original = ImageTagPersistence.Read(path);
        ImageTagOverlay preview = original.Clone();
        ImageOverlayBlockFieldIo.SetField(preview, ImageTagBlockKind.GifComment, "Comment", "hello gif");
        ImageTagPersistence.Apply(path, original, preview);

        Assert.Equal("hello gif", ImageTagPersistence.Read(path).GifComment?.Comment);
    }

    [Fact]
    public void CameraFolderAndFileNumbersComeFromCanonAndNikonMakerNotes()
    {
        using var files = new SampleFiles();
        // Canon EOS 20D FileInfo: words 1 and 2 pack folder 123, file 4567.
        string canon = files.Write("canon.jpg", JpegWithMakerNote("Canon", "Canon EOS 20D", at =>
            [.. _Ifd(0x0093, 3, 3, BitConverter.GetBytes(at + 18)), 0, 0, .. BitConverter.GetBytes((ushort)7889), .. BitConverter.GetBytes((ushort)215)]));
        // Nikon type 2: its own TIFF header; FileInfo bytes 6-7 folder 100, bytes 8-9 file 1234.
        string nikon = files.Write("nikon.jpg", JpegWithMakerNote("NIKON CORPORATION", "NIKON D750", _ =>
            [.. "Nikon\0"u8, 2, 0x10, 0, 0, .. "II*\0"u8, 8, 0, 0, 0, .. _Ifd(0x00B8, 7, 10, BitConverter.GetBytes(26)),
             .. "0100"u8, 0, 0, 100, 0, 0xD2, 0x04]));

        Assert.Equal(("123", "4567"), (ImageFileReader.Read(canon).Exif?.CameraFolderNumber, ImageFileReader.Read(canon).Exif?.CameraFileNumber));
        Assert.Equal(("100", "1234"), (ImageFileReader.Read(nikon).Exif?.CameraFolderNumber, ImageFileReader.Read(nikon).Exif?.CameraFileNumber));
    }

    /// <summary>
    /// A COM segment is the marker, then a big-endian length that counts its own 2 bytes plus the
    /// text. Only the low length byte is set, so the text must stay under 254 ASCII characters.
    /// </summary>
    private static byte[] _Com(string text) => [0xFF, JpegSegments.Com, 0, (byte)(text.Length + 2), .. Encoding.ASCII.GetBytes(text)];

    // One little-endian IFD entry (tag, type, count, value or offset) with its count word and a zero next-IFD link.
    private static byte[] _Ifd(ushort tag, ushort type, int count, byte[] value) =>
        [1, 0, .. BitConverter.GetBytes(tag), .. BitConverter.GetBytes(type), .. BitConverter.GetBytes(count), .. value, 0, 0, 0, 0];

    // A JPEG whose EXIF has Make, Model and a maker note built for its offset from the TIFF header.
    internal static byte[] JpegWithMakerNote(string make, string model, Func<int, byte[]> makerNoteAt)
    {
        // Both strings end with a NUL, and the EXIF ASCII counts below include it.
        byte[] makeBytes = Encoding.ASCII.GetBytes(make + "\0"), modelBytes = Encoding.ASCII.GetBytes(model + "\0");
        // Data starts at 68. The 8-byte header and IFD0 (2 + 3×12 + 4 = 42 bytes) end at 50, where
        // the EXIF sub-IFD pointed to by 0x8769 begins. That sub-IFD takes 2 + 12 + 4 = 18 bytes,
        // ending at 68.
        int makeAt = 68, modelAt = makeAt + makeBytes.Length, noteAt = modelAt + modelBytes.Length;
        // The maker note is built only after its offset is known, so any offsets inside it can be
        // made relative to the TIFF header.
        byte[] note = makerNoteAt(noteAt);
        byte[] tiff =
        [
            .. "II*\0"u8, 8, 0, 0, 0, 3, 0,
            .. _Entry(0x010F, 2, makeBytes.Length, makeAt), .. _Entry(0x0110, 2, modelBytes.Length, modelAt), .. _Entry(0x8769, 4, 1, 50), 0, 0, 0, 0,
            .. _Ifd(0x927C, 7, note.Length, BitConverter.GetBytes(noteAt)), .. makeBytes, .. modelBytes, .. note,
        ];
        // The APP1 length is big-endian and counts its own 2 bytes plus the 6-byte "Exif\0\0"
        // header, hence tiff.Length + 8. The value is byte-swapped because BitConverter writes
        // little-endian on little-endian hosts.
        byte[] app1 = [0xFF, 0xE1, .. BitConverter.GetBytes(BinaryPrimitives.ReverseEndianness((ushort)(tiff.Length + 8))), .. "Exif\0\0"u8, .. tiff];
        byte[] jpeg = SampleFiles.Jpeg();
        return [.. jpeg[..2], .. app1, .. jpeg[2..]];

        static byte[] _Entry(ushort tag, ushort type, int count, int value) =>
            [.. BitConverter.GetBytes(tag), .. BitConverter.GetBytes(type), .. BitConverter.GetBytes(count), .. BitConverter.GetBytes(value)];
    }

    // Inserts a tEXt chunk right after IHDR (signature 8 bytes + IHDR chunk 25 bytes).
    private static byte[] _WithTextChunk(byte[] png, string keyword, string text)
    {
        // A tEXt payload is the keyword, a NUL separator, then the text, all in Latin-1.
        byte[] data = Encoding.Latin1.GetBytes(keyword + "\0" + text);
        // The chunk needs 12 bytes beyond the data: 4 for the length, 4 for the type and 4 for the
        // CRC.
        byte[] chunk = new byte[12 + data.Length];
        BinaryPrimitives.WriteUInt32BigEndian(chunk, (uint)data.Length);
        "tEXt"u8.CopyTo(chunk.AsSpan(4));
        data.CopyTo(chunk, 8);
        // The CRC covers the type and data bytes but not the length field, and it is stored
        // big-endian after the data.
        BinaryPrimitives.WriteUInt32BigEndian(chunk.AsSpan(8 + data.Length), Crc32.HashToUInt32(chunk.AsSpan(4, 4 + data.Length)));
        return [.. png[..33], .. chunk, .. png[33..]];
    }
}
