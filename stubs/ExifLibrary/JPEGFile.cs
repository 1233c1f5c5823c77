// Stand-in for ExifLibNet (ExifLibrary): a JPEG file split into its marker segments. The first APP1
// "Exif\0\0" segment is parsed into Properties; Save rewrites only that segment (or inserts one after the
// APP0 segments, or drops it when no property is left) and copies every other byte as it was.
namespace ExifLibrary;

/// <summary>A JPEG file with its EXIF properties.</summary>
public sealed class JPEGFile : ImageFile
{
    private static readonly byte[] _ExifHeader = "Exif\0\0"u8.ToArray();

    private readonly List<(byte Marker, byte[]? Payload)> _segments = [];
    private readonly byte[] _tail;
    private readonly int _exifIndex = -1;

    internal JPEGFile(byte[] data)
    {
        var pos = 2;
        _tail = [];
        while (pos < data.Length)
        {
            if (data[pos] != 0xFF) throw new NotValidJPEGFileException($"Expected a JPEG marker at offset {pos}.");
            var markerStart = pos;
            while (pos < data.Length && data[pos] == 0xFF) pos++;
            if (pos >= data.Length) throw new NotValidJPEGFileException("The JPEG file ends inside a marker.");
            var marker = data[pos++];
            if (marker == 0xD9)
            {
                // EOI: it and anything after it are kept verbatim.
                _tail = data[markerStart..];
                break;
            }

            if (marker is 0x01 or (>= 0xD0 and <= 0xD8))
            {
                _segments.Add((marker, null));
                continue;
            }

            if (pos + 2 > data.Length) throw new NotValidJPEGFileException($"Truncated JPEG segment 0x{marker:X2}.");
            var length = (data[pos] << 8) | data[pos + 1];
            if (length < 2 || pos + length > data.Length)
                throw new NotValidJPEGFileException($"Invalid length of JPEG segment 0x{marker:X2} at offset {pos}.");
            var payload = data[(pos + 2)..(pos + length)];
            pos += length;
            _segments.Add((marker, payload));

            if (_exifIndex < 0 && marker == 0xE1 && payload.AsSpan().StartsWith(_ExifHeader))
                _exifIndex = _segments.Count - 1;

            if (marker == 0xDA)
            {
                // SOS: the entropy-coded data and EOI follow; kept verbatim.
                _tail = data[pos..];
                break;
            }
        }

        if (_exifIndex >= 0)
        {
            var littleEndian = ExifTiff.Read(_segments[_exifIndex].Payload!.AsSpan(_ExifHeader.Length), Properties);
            ByteOrder = littleEndian ? BitConverterEx.ByteOrder.LittleEndian : BitConverterEx.ByteOrder.BigEndian;
        }
    }

    /// <summary>Byte order of the EXIF block (little-endian when the file has none; new blocks use it).</summary>
    public BitConverterEx.ByteOrder ByteOrder { get; } = BitConverterEx.ByteOrder.LittleEndian;

    public override void Save(Stream stream)
    {
        ArgumentNullException.ThrowIfNull(stream);
        var tiff = ExifTiff.Write(Properties, ByteOrder == BitConverterEx.ByteOrder.LittleEndian);
        var segments = new List<(byte Marker, byte[]? Payload)>(_segments);
        if (tiff is null)
        {
            if (_exifIndex >= 0) segments.RemoveAt(_exifIndex);
        }
        else
        {
            var payload = new byte[_ExifHeader.Length + tiff.Length];
            _ExifHeader.CopyTo(payload, 0);
            tiff.CopyTo(payload, _ExifHeader.Length);
            if (payload.Length > 0xFFFD)
                throw new InvalidOperationException($"The EXIF block is {payload.Length} bytes; one JPEG segment holds at most 65533.");
            if (_exifIndex >= 0)
            {
                segments[_exifIndex] = (0xE1, payload);
            }
            else
            {
                var at = 0;
                while (at < segments.Count && segments[at].Marker == 0xE0) at++;
                segments.Insert(at, (0xE1, payload));
            }
        }

        stream.WriteByte(0xFF);
        stream.WriteByte(0xD8);
        foreach (var (marker, payload) in segments)
        {
            stream.WriteByte(0xFF);
            stream.WriteByte(marker);
            if (payload is null) continue;
            var length = payload.Length + 2;
            stream.WriteByte((byte)(length >> 8));
            stream.WriteByte((byte)length);
            stream.Write(payload);
        }

        stream.Write(_tail);
    }
}
