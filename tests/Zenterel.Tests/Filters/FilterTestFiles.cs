/*
 * Builds real files in a fresh temp folder and turns them into RenameItems with the attributes,
 * times and length read from disk. Tests ask for a tiny JPEG, a PNG built chunk by chunk, or
 * arbitrary bytes, and then pass the items to Run. Run wraps each filter as an enabled FilterChain
 * step and applies them in the order given. Dispose deletes the whole folder, so each instance
 * owns its files.
 */
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Tests.Filters;

/// <summary>Real files in a temp folder, and rename items made from them the way the Rename List sees them.</summary>
internal sealed class FilterTestFiles : IDisposable
{
    /// <summary>A baseline 1x1 grey JPEG (quantisation, frame, two one-code Huffman tables, one scan).</summary>
    private static readonly byte[] s_TinyJpeg =
    [
        0xFF, 0xD8,
        0xFF, 0xDB, 0x00, 0x43, 0x00, .. Enumerable.Repeat((byte)1, 64),
        0xFF, 0xC0, 0x00, 0x0B, 0x08, 0x00, 0x01, 0x00, 0x01, 0x01, 0x01, 0x11, 0x00,
        0xFF, 0xC4, 0x00, 0x14, 0x00, 0x01, .. new byte[15], 0x00,
        0xFF, 0xC4, 0x00, 0x14, 0x10, 0x01, .. new byte[15], 0x00,
        0xFF, 0xDA, 0x00, 0x08, 0x01, 0x01, 0x00, 0x00, 0x3F, 0x00,
        0x3F,
        0xFF, 0xD9,
    ];

    /// <summary>
    /// Each instance creates its own uniquely named temp subfolder when it is constructed.
    /// </summary>
    public string Folder { get; } = Directory.CreateTempSubdirectory("zenterel-filters-").FullName;

    public RenameItem Jpeg(string name) => Item(name, s_TinyJpeg);

    /// <summary>A 1x1 grey PNG: signature, IHDR, one zlib IDAT row, IEND, each chunk with its CRC.</summary>
    public RenameItem Png(string name)
    {
        // The inner using closes the ZLibStream before ToArray is called, so the compressed data
        // is complete. ToArray still works on a MemoryStream that has been closed.
        using var zlib = new MemoryStream();
        using (var z = new System.IO.Compression.ZLibStream(zlib, System.IO.Compression.CompressionLevel.Optimal))
        {
            // Per the PNG format, each scanline starts with a filter-type byte (0, none), followed
            // here by the single 8-bit grey sample.
            z.Write([0x00, 0x80]);
        }

        using var png = new MemoryStream();
        png.Write([0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A]);
        // The IHDR data is width 1, height 1, bit depth 8 and colour type 0 (greyscale), with
        // default compression, filter and interlace.
        _Chunk(png, "IHDR", [0, 0, 0, 1, 0, 0, 0, 1, 8, 0, 0, 0, 0]);
        _Chunk(png, "IDAT", zlib.ToArray());
        _Chunk(png, "IEND", []);
        return Item(name, png.ToArray());
    }

    /// <summary>
    /// Writes one PNG chunk: a 4-byte big-endian length of the data alone, then the type and data,
    /// then a CRC32 of the type and data. The length bytes are not included in the CRC. The 4-byte
    /// stack buffer is reused for both numbers.
    /// </summary>
    private static void _Chunk(Stream png, string type, byte[] data)
    {
        byte[] typeAndData = [.. System.Text.Encoding.ASCII.GetBytes(type), .. data];
        Span<byte> number = stackalloc byte[4];
        System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(number, (uint)data.Length);
        png.Write(number);
        png.Write(typeAndData);
        System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(number, System.IO.Hashing.Crc32.HashToUInt32(typeAndData));
        png.Write(number);
    }

    public RenameItem Item(string relativePath, byte[]? content = null)
    {
        string path = Path.Combine(Folder, relativePath);
        // Parent folders are created first, so relative paths like "trip/photo.jpeg" work.
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        // With no content given, the file holds the four ASCII bytes of "text".
        File.WriteAllBytes(path, content ?? "text"u8.ToArray());
        var info = new FileInfo(path);
        // The metadata is copied from FileInfo after writing, so the item's Original matches the
        // file on disk.
        return new RenameItem(new FileMeta(path)
        {
            Attributes = info.Attributes,
            CreationTime = info.CreationTime,
            LastWriteTime = info.LastWriteTime,
            LastAccessTime = info.LastAccessTime,
            Length = info.Length,
        });
    }

    public static void Run(IEnumerable<RenameItem> items, params BaseFilter[] filters) =>
        new FilterChain([.. filters.Select(f => new FilterChainStep(true, f))]).ApplyTo(items);

    public void Dispose() => Directory.Delete(Folder, recursive: true);
}
