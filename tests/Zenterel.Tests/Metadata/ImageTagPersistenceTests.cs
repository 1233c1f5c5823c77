using System.Buffers.Binary;
using System.IO.Hashing;
using System.Text;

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
        string path = files.Write("photo.jpg", SampleFiles.Jpeg());

        ImageTagOverlay original = ImageTagPersistence.Read(path);
        ImageTagOverlay preview = original.Clone();
        ImageOverlayBlockFieldIo.SetField(preview, ImageTagBlockKind.Exif, ExifTagFields.Artist, "Ann Example");
        ImageOverlayBlockFieldIo.SetField(preview, ImageTagBlockKind.Exif, ExifTagFields.DateTaken, "2021-03-04 05:06:07");
        ImageOverlayBlockFieldIo.SetField(preview, ImageTagBlockKind.Xmp, XmpTagFields.Title, "Harbour");
        ImageOverlayBlockFieldIo.SetField(preview, ImageTagBlockKind.JpegComment, "Comment", "shot from the pier");
        ImageTagPersistence.Apply(path, original, preview);

        ImageTagOverlay reread = ImageTagPersistence.Read(path);
        Assert.Equal("Ann Example", reread.Exif?.Artist);
        Assert.Equal("Harbour", XmpTagFields.GetText(reread.Xmp!, XmpTagFields.Title));
        Assert.Equal("shot from the pier", reread.JpegComment?.Comment);

        ImageFileSnapshot snapshot = ImageFileReader.Read(path);
        Assert.Equal((1, 1), (snapshot.Image.Width, snapshot.Image.Height));
        Assert.Equal("Ann Example", snapshot.Exif?.Artist);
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
        ImageTagPersistence.MutateTempBeforeGuardForTests = tmp => File.WriteAllBytes(tmp, _WithTextChunk(File.ReadAllBytes(tmp), "Software", "other"));
        try
        {
            Assert.Throws<InvalidOperationException>(() => ImageTagPersistence.Apply(path, reread, edit));
        }
        finally
        {
            ImageTagPersistence.MutateTempBeforeGuardForTests = null;
        }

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

    // Inserts a tEXt chunk right after IHDR (signature 8 bytes + IHDR chunk 25 bytes).
    private static byte[] _WithTextChunk(byte[] png, string keyword, string text)
    {
        byte[] data = Encoding.Latin1.GetBytes(keyword + "\0" + text);
        byte[] chunk = new byte[12 + data.Length];
        BinaryPrimitives.WriteUInt32BigEndian(chunk, (uint)data.Length);
        "tEXt"u8.CopyTo(chunk.AsSpan(4));
        data.CopyTo(chunk, 8);
        BinaryPrimitives.WriteUInt32BigEndian(chunk.AsSpan(8 + data.Length), Crc32.HashToUInt32(chunk.AsSpan(4, 4 + data.Length)));
        return [.. png[..33], .. chunk, .. png[33..]];
    }
}
