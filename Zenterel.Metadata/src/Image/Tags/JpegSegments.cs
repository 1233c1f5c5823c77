namespace Zenterel.Metadata.Image.Tags;

using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Splits a JPEG byte stream into its marker segments, exposes XMP/EXIF/COM payloads,
/// and rebuilds bytes with one payload swapped. Pure byte walking — no external dependencies.
/// </summary>
/// <remarks>
/// The JPEG walker stops after the SOS (0xDA) segment and treats everything afterwards as opaque entropy-coded image data;
/// the SOS segment is the last listed segment and the returned <c>tail</c> holds the scan data through EOI verbatim,
/// so the image data is preserved byte for byte.
/// </remarks>
public readonly record struct JpegSegment(byte Marker, byte[] Payload);

/// <summary>Helpers for walking, rebuilding and patching JPEG marker structure.</summary>
public static class JpegSegments
{
    /// <summary>App1 (EXIF / XMP) marker code.</summary>
    public const byte App1 = 0xE1;

    /// <summary>Comment (COM) marker code.</summary>
    public const byte Com = 0xFE;

    /// <summary>Maximum length of a single JPEG segment payload (per JPEG spec).</summary>
    public const int MaxSegmentPayloadBytes = 0xFFFD;

    /// <summary>Header that prefixes an XMP packet inside an App1 segment.</summary>
    public static ReadOnlySpan<byte> XmpApp1Header => "http://ns.adobe.com/xap/1.0/\0"u8;

    /// <summary>Header that prefixes EXIF data inside an App1 segment.</summary>
    public static ReadOnlySpan<byte> ExifApp1Header => "Exif\0\0"u8;

    /// <summary>Reads the JPEG and returns the leading segments (everything up to and including the SOS segment).</summary>
    /// <param name="jpegBytes">JPEG bytes (must start with the SOI marker).</param>
    /// <returns>Segments in file order; the scan data and EOI after the SOS segment are dropped.</returns>
    public static IReadOnlyList<JpegSegment> List(ReadOnlySpan<byte> jpegBytes)
        => Split(jpegBytes).Segments;

    /// <summary>Reads the JPEG, returning segments plus the trailing image data verbatim (scan data + EOI).</summary>
    public static (IReadOnlyList<JpegSegment> Segments, byte[] Tail) Split(ReadOnlySpan<byte> jpegBytes)
    {
        if (jpegBytes.Length < 2 || jpegBytes[0] != 0xFF || jpegBytes[1] != 0xD8)
        {
            throw new InvalidDataException("Not a JPEG file (missing SOI).");
        }

        List<JpegSegment> segments = [];
        int position = 2;

        while (position < jpegBytes.Length)
        {
            if (jpegBytes[position] != 0xFF)
            {
                throw new InvalidDataException($"Expected JPEG marker at offset {position}.");
            }

            while (position < jpegBytes.Length && jpegBytes[position] == 0xFF)
            {
                position++;
            }

            if (position >= jpegBytes.Length)
            {
                break;
            }

            byte marker = jpegBytes[position];

            position++;

            // SOI (start of image) carries no payload — skip past it and continue scanning.
            if (marker == 0xD8)
            {
                continue;
            }

            // EOI (end of image) ends the file; anything past it is outside this helper's scope.
            if (marker == 0xD9)
            {
                break;
            }

            // Stand-alone marker (RSTn) carries no length prefix — record it as an empty-payload segment.
            if (marker is 0x01 or (>= 0xD0 and <= 0xD7))
            {
                segments.Add(new JpegSegment(marker, []));

                continue;
            }

            if (position + 2 > jpegBytes.Length)
            {
                throw new InvalidDataException($"Truncated JPEG marker 0x{marker:X2} length at offset {position}.");
            }

            int segmentLength = (jpegBytes[position] << 8) | jpegBytes[position + 1];

            if (segmentLength < 2)
            {
                throw new InvalidDataException($"Invalid JPEG marker 0x{marker:X2} length {segmentLength}.");
            }

            int payloadLength = segmentLength - 2;

            position += 2;

            if (position + payloadLength > jpegBytes.Length)
            {
                throw new InvalidDataException($"Truncated JPEG marker 0x{marker:X2} payload at offset {position}.");
            }

            var payload = jpegBytes.Slice(position, payloadLength).ToArray();

            segments.Add(new JpegSegment(marker, payload));

            position += payloadLength;

            // SOS (start of scan) hands the remainder over to opaque entropy-coded data + EOI.
            if (marker == 0xDA)
            {
                break;
            }
        }

        byte[] tail = position < jpegBytes.Length ? jpegBytes.Slice(position).ToArray() : [];

        return (segments, tail);
    }

    /// <summary>Rebuilds a JPEG from the leading segments plus the opaque tail (from <see cref="Split" />).</summary>
    public static byte[] Rebuild(IReadOnlyList<JpegSegment> segments, ReadOnlySpan<byte> tail)
    {
        ArgumentNullException.ThrowIfNull(segments);

        int totalLength = 2 + tail.Length; // SOI + tail

        foreach (var segment in segments)
        {
            totalLength += _EncodedSize(segment);
        }

        var output = new byte[totalLength];

        output[0] = 0xFF;
        output[1] = 0xD8;

        int position = 2;

        foreach (var segment in segments)
        {
            position = _WriteSegment(output, position, segment);
        }

        tail.CopyTo(output.AsSpan(position));

        return output;
    }

    /// <summary>Returns a copy of the JPEG with the first XMP App1 segment replaced (or inserted before SOS if absent). Pass <c>null</c> to remove it.</summary>
    public static byte[] ReplaceOrInsertXmp(ReadOnlySpan<byte> jpegBytes, byte[]? packet)
        => _ReplaceOrInsert(jpegBytes, _IsXmpApp1, packet is null ? null : _XmpSegment(packet));

    /// <summary>Returns a copy of the JPEG with the first COM segment replaced (or inserted if absent). Pass <c>null</c> to remove it.</summary>
    public static byte[] ReplaceOrInsertCom(ReadOnlySpan<byte> jpegBytes, byte[]? comment)
        => _ReplaceOrInsert(jpegBytes, segment => segment.Marker == Com, comment is null ? null : new JpegSegment(Com, comment));

    /// <summary>Returns a copy of the JPEG with the EXIF App1 segment removed.</summary>
    public static byte[] RemoveExifApp1(ReadOnlySpan<byte> jpegBytes)
    {
        var (segments, tail) = Split(jpegBytes);

        List<JpegSegment> retained = new(segments.Count);

        foreach (var segment in segments)
        {
            if (_IsExifApp1(segment))
            {
                continue;
            }

            retained.Add(segment);
        }

        return Rebuild(retained, tail);
    }

    /// <summary>Returns the first EXIF App1 payload (header + TIFF), or null if the file has none.</summary>
    public static byte[]? FindExifApp1Payload(ReadOnlySpan<byte> jpegBytes)
        => FindExifApp1Payload(List(jpegBytes));

    /// <summary>Returns the first EXIF App1 payload from a segment list, or null if none present.</summary>
    public static byte[]? FindExifApp1Payload(IReadOnlyList<JpegSegment> segments)
    {
        ArgumentNullException.ThrowIfNull(segments);

        foreach (var segment in segments)
        {
            if (_IsExifApp1(segment))
            {
                return segment.Payload;
            }
        }

        return null;
    }

    // Rebuilds with the first matching segment replaced (or inserted before SOS when absent and a replacement is provided), leaving other markers untouched.
    private static byte[] _ReplaceOrInsert(ReadOnlySpan<byte> jpegBytes, Func<JpegSegment, bool> match, JpegSegment? replacement)
    {
        var (segments, tail) = Split(jpegBytes);

        List<JpegSegment> rebuilt = new(segments.Count + 1);

        bool replaced = false;

        foreach (var segment in segments)
        {
            if (!replaced && match(segment))
            {
                if (replacement is { } segmentToUse)
                {
                    rebuilt.Add(segmentToUse);
                }

                replaced = true;

                continue;
            }

            rebuilt.Add(segment);
        }

        if (!replaced && replacement is { } segmentToInsert)
        {
            _InsertBeforeSos(rebuilt, segmentToInsert);
        }

        return Rebuild(rebuilt, tail);
    }

    private static bool _IsExifApp1(JpegSegment segment)
    {
        var header = ExifApp1Header;

        return segment.Marker == App1
               && segment.Payload.Length >= header.Length
               && segment.Payload.AsSpan(0, header.Length).SequenceEqual(header);
    }

    private static bool _IsXmpApp1(JpegSegment segment)
    {
        var header = XmpApp1Header;

        return segment.Marker == App1
               && segment.Payload.Length > header.Length
               && segment.Payload.AsSpan(0, header.Length).SequenceEqual(header);
    }

    private static JpegSegment _XmpSegment(byte[] packet)
    {
        byte[] payload = new byte[XmpApp1Header.Length + packet.Length];

        int writePosition = 0;

        XmpApp1Header.CopyTo(payload.AsSpan(writePosition, XmpApp1Header.Length));

        writePosition += XmpApp1Header.Length;

        packet.AsSpan().CopyTo(payload.AsSpan(writePosition, packet.Length));

        writePosition += packet.Length;

        return new JpegSegment(App1, payload);
    }

    private static void _InsertBeforeSos(List<JpegSegment> segments, JpegSegment toInsert)
    {
        int sosIndex = segments.FindIndex(static segment => segment.Marker == 0xDA);

        if (sosIndex < 0)
        {
            segments.Add(toInsert);

            return;
        }

        segments.Insert(sosIndex, toInsert);
    }

    private static int _EncodedSize(JpegSegment segment)
        => segment.Marker is 0x01 or (>= 0xD0 and <= 0xD7) ? 2 : 4 + segment.Payload.Length;

    private static int _WriteSegment(byte[] output, int offset, JpegSegment segment)
    {
        output[offset++] = 0xFF;
        output[offset++] = segment.Marker;

        if (segment.Marker is 0x01 or (>= 0xD0 and <= 0xD7))
        {
            return offset;
        }

        int lengthValue = segment.Payload.Length + 2;

        if (lengthValue > 0xFFFF)
        {
            throw new InvalidOperationException($"JPEG marker 0x{segment.Marker:X2} payload is {segment.Payload.Length} bytes; JPEG allows at most {JpegSegments.MaxSegmentPayloadBytes}.");
        }

        output[offset++] = (byte)(lengthValue >> 8);
        output[offset++] = (byte)lengthValue;

        segment.Payload.AsSpan().CopyTo(output.AsSpan(offset));

        return offset + segment.Payload.Length;
    }

    /// <summary>Returns the COM marker (comment) payload, or null if the file has no comment segment.</summary>
    public static byte[]? FindComPayload(ReadOnlySpan<byte> jpegBytes)
        => FindComPayload(List(jpegBytes));

    /// <summary>Returns the COM marker payload from a segment list, or null if none present.</summary>
    public static byte[]? FindComPayload(IReadOnlyList<JpegSegment> segments)
    {
        ArgumentNullException.ThrowIfNull(segments);

        foreach (var segment in segments)
        {
            if (segment.Marker == Com)
            {
                return segment.Payload;
            }
        }

        return null;
    }

    /// <summary>Returns the first XMP App1 packet (no APP1 header), or null if the file has none.</summary>
    public static byte[]? FindXmpPacket(ReadOnlySpan<byte> jpegBytes)
        => FindXmpPacket(List(jpegBytes));

    /// <summary>Returns the first XMP App1 packet from a segment list (no APP1 header), or null if none is present.</summary>
    public static byte[]? FindXmpPacket(IReadOnlyList<JpegSegment> segments)
    {
        ArgumentNullException.ThrowIfNull(segments);

        var xmpHeader = XmpApp1Header;

        foreach (var segment in segments)
        {
            if (segment.Marker != App1)
            {
                continue;
            }

            if (segment.Payload.Length <= xmpHeader.Length)
            {
                continue;
            }

            if (!segment.Payload.AsSpan(0, xmpHeader.Length).SequenceEqual(xmpHeader))
            {
                continue;
            }

            return segment.Payload[xmpHeader.Length..];
        }

        return null;
    }
}
