/*
 * Builds the smallest JPEG, PNG, GIF and WAV files as byte arrays and writes them into a temp
 * folder of each instance's own, which Dispose deletes with everything written into it. Jpeg and
 * Gif are fixed byte lists. Png compresses one scanline with zlib and wraps each part in a length,
 * type, data and CRC chunk through _PngChunk. Wav writes a little-endian RIFF header and then
 * zeroed samples through a BinaryWriter.
 */
using System.Buffers.Binary;
using System.IO.Compression;
using System.IO.Hashing;
using System.Text;

namespace Zenterel.Tests.Metadata;

/// <summary>A temp folder and the smallest valid sample files the metadata tests need, made in code.</summary>
internal sealed class SampleFiles : IDisposable
{
    /// <summary>
    /// Created once per instance when it is constructed, with a unique name under the system temp
    /// path, so instances never share a folder.
    /// </summary>
    public string Folder { get; } = Directory.CreateTempSubdirectory("zenterel-meta-").FullName;

    public string Write(string name, byte[] bytes)
    {
        string path = Path.Combine(Folder, name);
        // A file already there under the same name is overwritten.
        File.WriteAllBytes(path, bytes);
        return path;
    }

    /// <summary>
    /// Deletes the folder and every file in it; a second call throws, because the folder is gone by
    /// then.
    /// </summary>
    public void Dispose() => Directory.Delete(Folder, recursive: true);

    /// <summary>A 1x1 grey baseline JPEG: one quantisation table, one-code Huffman tables, one block (DC 0, EOB).</summary>
    public static byte[] Jpeg()
    {
        var b = new List<byte> { 0xFF, 0xD8 };
        // Segment length 0x43 = 67 counts the two length bytes, one table-info byte and 64 table
        // entries.
        b.AddRange([0xFF, 0xDB, 0x00, 0x43, 0x00, .. Enumerable.Repeat((byte)1, 64)]);
        b.AddRange([0xFF, 0xC0, 0x00, 0x0B, 0x08, 0x00, 0x01, 0x00, 0x01, 0x01, 0x01, 0x11, 0x00]);
        // Length 0x14 = 20: two length bytes, one class byte, sixteen code-length counts (a single
        // code of length 1) and one symbol.
        b.AddRange([0xFF, 0xC4, 0x00, 0x14, 0x00, 0x01, .. new byte[15], 0x00]);
        b.AddRange([0xFF, 0xC4, 0x00, 0x14, 0x10, 0x01, .. new byte[15], 0x00]);
        b.AddRange([0xFF, 0xDA, 0x00, 0x08, 0x01, 0x01, 0x00, 0x00, 0x3F, 0x00, 0x3F, 0xFF, 0xD9]);
        return [.. b];
    }

    /// <summary>A 1x1 8-bit greyscale PNG.</summary>
    public static byte[] Png()
    {
        using var pixels = new MemoryStream();
        // leaveOpen keeps pixels readable after the ZLibStream is disposed; that disposal writes
        // the rest of the compressed data, so the block must end before pixels.ToArray().
        using (var z = new ZLibStream(pixels, CompressionLevel.Optimal, leaveOpen: true))
        {
            // One scanline: filter byte 0, then a single 8-bit sample of 0x80.
            z.Write([0, 0x80]);
        }

        byte[] header = new byte[13];
        BinaryPrimitives.WriteUInt32BigEndian(header, 1);
        BinaryPrimitives.WriteUInt32BigEndian(header.AsSpan(4), 1);
        // Width 1 and height 1 big-endian, bit depth 8; the remaining zero bytes select greyscale,
        // the standard compression and filter methods, and no interlace.
        header[8] = 8;
        return [0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A,
            .. _PngChunk("IHDR", header), .. _PngChunk("IDAT", pixels.ToArray()), .. _PngChunk("IEND", [])];
    }

    /// <summary>A 1x1 two-colour GIF89a.</summary>
    public static byte[] Gif() =>
    [
        .. "GIF89a"u8, 0x01, 0x00, 0x01, 0x00, 0x80, 0x00, 0x00, 0xFF, 0xFF, 0xFF, 0x00, 0x00, 0x00,
        0x2C, 0x00, 0x00, 0x00, 0x00, 0x01, 0x00, 0x01, 0x00, 0x00, 0x02, 0x02, 0x44, 0x01, 0x00, 0x3B,
    ];

    /// <summary>A tenth of a second of 8 kHz mono 16-bit PCM silence in a RIFF WAVE file.</summary>
    public static byte[] Wav()
    {
        const int samples = 800;
        using var s = new MemoryStream();
        // BinaryWriter writes integers little-endian, as RIFF needs, and the u8 spans go out as
        // raw bytes with no length prefix.
        using var w = new BinaryWriter(s, Encoding.ASCII);
        w.Write("RIFF"u8);
        // RIFF size is the file length minus 8: 4 ("WAVE") + 24 (fmt chunk) + 8 (data header) =
        // 36, plus 800 × 2 = 1600 data bytes, giving 1636.
        w.Write(36 + samples * 2);
        w.Write("WAVEfmt "u8);
        w.Write(16);
        w.Write((short)1);
        w.Write((short)1);
        w.Write(8000);
        // Byte rate 8000 samples/s × 2 bytes = 16000; block align is 2 bytes per mono 16-bit
        // frame.
        w.Write(16000);
        w.Write((short)2);
        w.Write((short)16);
        w.Write("data"u8);
        w.Write(samples * 2);
        w.Write(new byte[samples * 2]);
        // Flushes so s.ToArray() holds every byte written.
        w.Flush();
        return s.ToArray();
    }

    /// <summary>
    /// Chunk layout: 4-byte big-endian data length, 4-byte type, data, then CRC-32 of type plus
    /// data (not the length), so an empty IEND comes to 12 bytes.
    /// </summary>
    private static byte[] _PngChunk(string type, byte[] data)
    {
        byte[] typeBytes = Encoding.ASCII.GetBytes(type);
        byte[] chunk = new byte[12 + data.Length];
        BinaryPrimitives.WriteUInt32BigEndian(chunk, (uint)data.Length);
        typeBytes.CopyTo(chunk, 4);
        data.CopyTo(chunk, 8);
        BinaryPrimitives.WriteUInt32BigEndian(chunk.AsSpan(8 + data.Length), Crc32.HashToUInt32([.. typeBytes, .. data]));
        return chunk;
    }
}
