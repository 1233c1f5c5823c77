/*
 * Splits a PNG byte stream into its chunks, reads text and XMP values from tEXt and iTXt chunks,
 * and writes a new PNG with such chunks replaced or removed. List checks the signature and walks
 * the length, type, data and CRC records up to IEND, skipping the stored CRCs. The Find methods
 * scan that list and keep the last match. The Replace methods drop matching chunks, insert a new
 * one before IEND, and pass the list to Rebuild, which writes every chunk with a fresh CRC-32 from
 * a table built once when the class is first used.
 */
using System.IO.Compression;
using System.Text;

namespace Zenterel.Metadata.Image.Tags;

public static class PngChunks
{
    public const string XmpKeyword = "XML:com.adobe.xmp";
    private static readonly byte[] _Signature = [0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A];
    private static readonly uint[] _CrcTable = _BuildCrcTable();

    public static IReadOnlyList<PngChunk> List(ReadOnlySpan<byte> pngBytes)
    {
        if (pngBytes.Length < _Signature.Length || !pngBytes[.._Signature.Length].SequenceEqual(_Signature))
            throw new InvalidDataException("Not a PNG file (missing signature).");

        List<PngChunk> chunks = [];
        int offset = _Signature.Length;
        while (offset < pngBytes.Length)
        {
            // A chunk needs at least 12 bytes (4 length, 4 type, 4 CRC) even when its data is
            // empty.
            if (offset + 12 > pngBytes.Length)
                throw new InvalidDataException($"Truncated PNG chunk header at offset {offset}.");

            // The length is big-endian. A set high bit, as in 80 00 00 00, makes the int negative,
            // and the next check rejects it.
            int length = pngBytes[offset] << 24 | pngBytes[offset + 1] << 16 | pngBytes[offset + 2] << 8 | pngBytes[offset + 3];
            if (length < 0)
                throw new InvalidDataException($"Invalid PNG chunk length {length} at offset {offset}.");

            var type = Encoding.ASCII.GetString(pngBytes.Slice(offset + 4, 4));
            offset += 8;
            // Widening to long stops a length near int.MaxValue from overflowing and slipping past
            // the bounds check.
            if ((long)offset + length + 4 > pngBytes.Length)
                throw new InvalidDataException($"Truncated PNG {type} chunk at offset {offset}.");

            var data = pngBytes.Slice(offset, length).ToArray();
            chunks.Add(new PngChunk(type, data));
            // Steps over the data and the 4-byte CRC, which is not compared.
            offset += length + 4;

            // Bytes after IEND are ignored. Input that ends without IEND still returns the chunks
            // read so far.
            if (type == "IEND")
                break;
        }

        return chunks;
    }

    public static byte[]? FindXmpPacket(ReadOnlySpan<byte> pngBytes) => FindXmpPacket(List(pngBytes));
    /// <summary>
    /// Every matching iTXt chunk overwrites the result, so the last XMP packet in file order wins.
    /// </summary>
    public static byte[]? FindXmpPacket(IReadOnlyList<PngChunk> chunks)
    {
        ArgumentNullException.ThrowIfNull(chunks);

        byte[]? result = null;
        foreach (var chunk in chunks)
            if (chunk.Type == "iTXt" && _TryReadInternationalTextBytes(chunk.Data, XmpKeyword, out var value) && value is not null)
                result = value;

        return result;
    }
    public static string? FindText(ReadOnlySpan<byte> pngBytes, string keyword) => FindText(List(pngBytes), keyword);
    /// <summary>
    /// Both tEXt and iTXt chunks match, and the last one with this keyword wins, whichever type it
    /// is.
    /// </summary>
    public static string? FindText(IReadOnlyList<PngChunk> chunks, string keyword)
    {
        ArgumentNullException.ThrowIfNull(chunks);
        ArgumentException.ThrowIfNullOrWhiteSpace(keyword);

        string? result = null;
        foreach (var chunk in chunks)
            if (chunk.Type is "tEXt" or "iTXt" && _TryReadText(chunk, keyword, out var value))
                result = value;

        return result;
    }
    private static bool _TryReadText(PngChunk chunk, string keyword, out string? value)
    {
        value = null;
        if (chunk.Type == "tEXt")
            return _TryReadLatin1Text(chunk.Data, keyword, out value);
        if (chunk.Type == "iTXt")
        {
            if (!_TryReadInternationalTextBytes(chunk.Data, keyword, out var utf8) || utf8 is null)
                return false;
            value = Encoding.UTF8.GetString(utf8);
            return true;
        }

        return false;
    }
    /// <summary>
    /// The tEXt layout is keyword, NUL, Latin-1 text. A NUL at index 0 (empty keyword) or no NUL at
    /// all fails.
    /// </summary>
    private static bool _TryReadLatin1Text(byte[] data, string keyword, out string? value)
    {
        value = null;
        var nul = Array.IndexOf(data, (byte)0);
        if (nul <= 0) return false;
        var found = Encoding.ASCII.GetString(data, 0, nul);
        if (!string.Equals(found, keyword, StringComparison.Ordinal))
            return false;
        value = Encoding.Latin1.GetString(data, nul + 1, data.Length - nul - 1);
        return true;
    }
    /// <summary>
    /// The iTXt layout is keyword, NUL, compression flag, compression method, language tag, NUL,
    /// translated keyword, NUL, then the text bytes.
    /// </summary>
    private static bool _TryReadInternationalTextBytes(byte[] data, string keyword, out byte[]? value)
    {
        value = null;
        var nul = Array.IndexOf(data, (byte)0);
        // At least the flag, the method and one more byte must follow the keyword's NUL.
        if (nul <= 0 || nul + 2 >= data.Length) return false;
        if (!string.Equals(Encoding.ASCII.GetString(data, 0, nul), keyword, StringComparison.Ordinal))
            return false;

        var compressed = data[nul + 1];
        // Skips the flag and method bytes. The method byte is never read.
        var offset = nul + 3;
        offset = _SkipCString(data, offset);
        offset = _SkipCString(data, offset);
        // _SkipCString returns Length + 1 when a terminator is missing, so this rejects it. An
        // offset equal to Length gives empty text.
        if (offset > data.Length)
            return false;

        var text = data[offset..];
        // Only flag value 1 inflates. Any other value is treated as plain text.
        if (compressed == 1 && !_TryInflate(text, out text!))
            return false;

        value = text;
        return true;
    }

    /// <summary>
    /// A null packet removes every XMP iTXt chunk and inserts nothing.
    /// </summary>
    public static byte[] ReplaceOrInsertXmp(ReadOnlySpan<byte> pngBytes, byte[]? packet)
    {
        var chunks = List(pngBytes).ToList();
        _RemoveAllMatching(chunks, c => c.Type == "iTXt" && _IsXmpKeyword(c.Data));

        if (packet is not null)
            _InsertBeforeIend(chunks, new("iTXt", _EncodeInternationalText(XmpKeyword, packet)));

        return Rebuild(chunks);
    }
    /// <summary>
    /// Matching tEXt and iTXt chunks are both removed, and the new value is always written as a
    /// Latin-1 tEXt chunk.
    /// </summary>
    public static byte[] ReplaceOrInsertText(ReadOnlySpan<byte> pngBytes, string keyword, string? value)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(keyword);

        var chunks = List(pngBytes).ToList();
        _RemoveAllMatching(chunks, c => _ChunkHasKeyword(c, keyword));
        if (value is not null)
            _InsertBeforeIend(chunks, new("tEXt", _EncodeLatin1Text(keyword, value)));

        return Rebuild(chunks);
    }

    public static byte[] Rebuild(IReadOnlyList<PngChunk> chunks)
    {
        ArgumentNullException.ThrowIfNull(chunks);

        // The size is the signature plus 12 framing bytes and the data per chunk. For example, a
        // lone IEND gives 8 + 12 = 20 bytes.
        var length = _Signature.Length;
        foreach (var chunk in chunks)
            length += 12 + chunk.Data.Length;

        var output = new byte[length];
        _Signature.CopyTo(output, 0);
        var offset = _Signature.Length;
        foreach (var chunk in chunks)
            offset = _WriteChunk(output, offset, chunk);

        return output;
    }

    private static bool _IsXmpKeyword(byte[] data) => _TryReadInternationalTextBytes(data, XmpKeyword, out _);
    private static bool _ChunkHasKeyword(PngChunk chunk, string keyword) => chunk.Type is "tEXt" or "iTXt" && _TryReadText(chunk, keyword, out _);

    private static void _RemoveAllMatching(List<PngChunk> chunks, Func<PngChunk, bool> match) => chunks.RemoveAll(c => match(c));
    /// <summary>
    /// Metadata goes before IEND so it stays inside the image. With no IEND the chunk is appended.
    /// </summary>
    private static void _InsertBeforeIend(List<PngChunk> chunks, PngChunk chunk)
    {
        var index = chunks.FindIndex(c => c.Type == "IEND");
        if (index < 0)
            chunks.Add(chunk);
        else
            chunks.Insert(index, chunk);
    }
    /// <summary>
    /// There is no trailing NUL. For example, keyword "Title" with value "Hi" gives 5 + 1 + 2 = 8
    /// bytes.
    /// </summary>
    private static byte[] _EncodeLatin1Text(string keyword, string value)
    {
        var keywordBytes = Encoding.ASCII.GetBytes(keyword);
        var separator = (byte)0;
        var valueBytes = Encoding.Latin1.GetBytes(value);
        var offset = 0;
        byte[] data = new byte[1 + keywordBytes.Length + valueBytes.Length];
        ReadOnlySpan<byte> span = keywordBytes;
        span.CopyTo(new Span<byte>(data).Slice(offset, span.Length));
        offset += span.Length;

        data[offset++] = separator;
        ReadOnlySpan<byte> span2 = valueBytes;
        span2.CopyTo(new Span<byte>(data).Slice(offset, span2.Length));
        offset += span2.Length;
        return data;
    }
    private static byte[] _EncodeInternationalText(string keyword, byte[] utf8Text)
    {
        List<byte> buffer = [];
        buffer.AddRange(Encoding.ASCII.GetBytes(keyword));
        // These five zeros are the keyword terminator, flag 0 (uncompressed), method 0, an empty
        // language tag's terminator and an empty translated keyword's terminator.
        buffer.Add(0);
        buffer.Add(0);
        buffer.Add(0);
        buffer.Add(0);
        buffer.Add(0);
        buffer.AddRange(utf8Text);

        return buffer.ToArray();
    }
    /// <summary>
    /// Returns the offset just past the written chunk, so Rebuild can chain calls.
    /// </summary>
    private static int _WriteChunk(byte[] output, int offset, PngChunk chunk)
    {
        var length = chunk.Data.Length;
        output[offset++] = (byte)(length >> 24);
        output[offset++] = (byte)(length >> 16);
        output[offset++] = (byte)(length >> 8);
        output[offset++] = (byte)length;

        // Rebuild reserves exactly 4 type bytes, so the type must be 4 ASCII characters.
        var type = Encoding.ASCII.GetBytes(chunk.Type);
        type.CopyTo(output.AsSpan(offset));
        offset += 4;

        chunk.Data.CopyTo(output.AsSpan(offset));
        offset += chunk.Data.Length;

        // The CRC covers the type and data but not the length field.
        var crc = _Crc32(type, chunk.Data);
        output[offset++] = (byte)(crc >> 24);
        output[offset++] = (byte)(crc >> 16);
        output[offset++] = (byte)(crc >> 8);
        output[offset++] = (byte)crc;

        return offset;
    }
    /// <summary>
    /// A reflected CRC-32 that starts at all ones and is XORed with all ones at the end, as the PNG
    /// format requires.
    /// </summary>
    private static uint _Crc32(ReadOnlySpan<byte> type, ReadOnlySpan<byte> data)
    {
        var crc = uint.MaxValue;
        foreach (var b in type)
            crc = _CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
        foreach (var b in data)
            crc = _CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);

        return crc ^ uint.MaxValue;
    }
    private static uint[] _BuildCrcTable()
    {
        var table = new uint[256];
        for (uint n = 0; n < 256; ++n)
        {
            var c = n;
            for (var k = 0; k < 8; ++k)
                c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            table[n] = c;
        }

        return table;
    }
    /// <summary>
    /// Returns the index just past the next NUL, or Length + 1 as an out-of-range marker that
    /// passes through later calls unchanged.
    /// </summary>
    private static int _SkipCString(byte[] data, int offset)
    {
        if (offset > data.Length)
            return data.Length + 1;
        var nul = Array.IndexOf(data, (byte)0, offset);
        return nul < 0 ? data.Length + 1 : nul + 1;
    }
    private static bool _TryInflate(byte[] zlibBytes, out byte[] inflated)
    {
        inflated = [];
        try
        {
            using var input = new MemoryStream(zlibBytes);
            // ZLibStream expects the two-byte zlib header that iTXt compression uses. Malformed
            // data raises InvalidDataException, which becomes a false result.
            using var zlib = new ZLibStream(input, CompressionMode.Decompress);
            using var output = new MemoryStream();
            zlib.CopyTo(output);
            inflated = output.ToArray();
            return true;
        }
        catch (InvalidDataException)
        {
            return false;
        }
    }
}
