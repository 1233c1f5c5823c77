using Zenterel.Metadata.Image.Tags;
using System.Text;

namespace Zenterel.Metadata.Image.Tags;

/// <summary>
/// Repairs MakerNote internal offsets after the resizer shifts the TIFF block.
/// </summary>
/// <remarks>
/// Many MakerNote bodies carry absolute offsets to their own data.  When the Exif TIFF block
/// is rewritten, the MakerNote is copied without changing a byte and can land at a different
/// offset, leaving those pointers aimed at their old positions.
///
/// The repair only runs when the written MakerNote has the same length as the original one.
/// For known vendor layouts the IFD is walked recursively: any pointer that targeted the old
/// MakerNote is translated by the measured offset delta.  Every other out-of-line value is
/// copied from the original TIFF block into an overflow area appended to the Exif segment,
/// and its pointer is redirected there.  Unknown vendor bodies are left as they are.
/// </remarks>
internal static class MakerNoteOffsetFix
{
    private readonly record struct Slot(byte[] Blob, uint TiffOffset, bool LittleEndian, byte[] Tiff, string? Make)
    {
        public byte[] Blob { get; init; } = Blob;
        public uint TiffOffset { get; init; } = TiffOffset;
        public bool LittleEndian { get; init; } = LittleEndian;
        public byte[] Tiff { get; init; } = Tiff;
        public string? Make { get; init; } = Make;
    }

    public static byte[] ApplyIfMoved(byte[] originalJpeg, byte[] writtenJpeg)
    {
        ArgumentNullException.ThrowIfNull(originalJpeg);
        ArgumentNullException.ThrowIfNull(writtenJpeg);

        if (!_TryRead(originalJpeg, out var original) || !_TryRead(writtenJpeg, out var written))
            return writtenJpeg;

        if (written.Blob.Length != original.Blob.Length)
            return writtenJpeg;

        var repaired = (byte[])original.Blob.Clone();
        var overflow = _PreserveInnerOffsets(repaired, original, written);
        var result = _ReplaceBlob(writtenJpeg, written.TiffOffset, repaired);

        return overflow.Length > 0 ? _AppendToExifTiff(result, overflow) : result;
    }

    private static bool _TryRead(byte[] jpeg, out Slot slot)
    {
        slot = default;
        if (!TiffIfd.TryReadJpegExif(jpeg, out var exif)) return false;

        var tiff = exif.Bytes.AsSpan();
        if (!TiffIfd.TryFindIfdPointer(tiff, exif.Ifd0Offset, exif.LittleEndian, TiffIfd.TagExifIfd, out var exifIfd))
            return false;

        if (!TiffIfd.TryFindIfdPointer(tiff, exifIfd, exif.LittleEndian, 0x927C, out var offset, out var length))
            return false;

        if (length <= 4 || length > int.MaxValue) return false;
        var len = (int)length;
        if (offset > exif.Bytes.Length || len > exif.Bytes.Length - (int)offset) return false;

        slot = new Slot(
            tiff.Slice((int)offset, len).ToArray(),
            offset,
            exif.LittleEndian,
            exif.Bytes,
            _ReadIfdAscii(tiff, exif.Ifd0Offset, exif.LittleEndian, 0x010F));
        return true;
    }

    private static string? _ReadIfdAscii(ReadOnlySpan<byte> tiff, uint ifdOffset, bool littleEndian, int tagId)
    {
        if (!TiffIfd.TryFindIfdPointer(tiff, ifdOffset, littleEndian, tagId, out var pointer, out var byteCount))
            return null;

        // The value read here is short; anything longer than 64 bytes is treated as corrupt.
        if (byteCount is 0 or > 64) return null;
        if (byteCount <= 4)
        {
            Span<byte> inline = stackalloc byte[4];
            TiffIfd.WriteUInt32(inline, 0, pointer, littleEndian);
            return Encoding.ASCII.GetString(inline[..(int)byteCount]).TrimEnd('\0');
        }

        if (pointer > tiff.Length || byteCount > tiff.Length - (int)pointer)
            return null;
        return Encoding.ASCII.GetString(tiff.Slice((int)pointer, (int)byteCount)).TrimEnd('\0');
    }


    private static byte[] _PreserveInnerOffsets(byte[] blob, Slot original, Slot written)
    {
        // Manufacturer bodies embed their own tables.  Patch them in place when the layout
        // is known; unknown vendor payloads stay opaque.
        var layout = _TryLayout(blob, original);
        if (layout is null)
            return Array.Empty<byte>();

        var overflow = new MemoryStream();
        // Overflow bytes are appended right after the written TIFF block.
        var overflowStart = (uint)written.Tiff.Length;
        // The whole Exif APP1 payload, header included, must stay within 65533 bytes.
        var extraBudget = JpegSegments.MaxSegmentPayloadBytes - JpegSegments.ExifApp1Header.Length - written.Tiff.Length;
        var delta = (int)(written.TiffOffset - original.TiffOffset);

        var visited = new HashSet<int>();
        _RelocateIfd(blob, layout.Value, original.TiffOffset, delta, extraBudget,
                     visited, original.Tiff, overflow, ref overflowStart);

        return overflow.ToArray();
    }

    private readonly record struct Layout(int IfdLocal, bool IfdLittleEndian);

    /// <summary>
    /// Locate a vendor MakerNote's IFD start and byte order.
    /// <para>
    /// Return null for unknown bodies; they are left untouched.
    /// Sony, Panasonic and Olympus bodies carry a short preamble before the IFD; Samsung,
    /// Canon and DJI bodies are recognised by the camera make and start with the IFD.
    /// </para>
    /// </summary>
    private static Layout? _TryLayout(byte[] blob, Slot original)
    {
        if (blob.Length >= 8 && Encoding.ASCII.GetString(blob, 0, 8) is "SONY DSC" or "SONY CAM")
            return new Layout(12, original.LittleEndian);
        if (blob.Length >= 12 && Encoding.ASCII.GetString(blob, 0, 9) == "Panasonic")
            return new Layout(12, original.LittleEndian);
        if (blob.Length >= 10 && Encoding.ASCII.GetString(blob, 0, 5) == "OLYMP")
            return new Layout(8, original.LittleEndian);
        if (blob.Length >= 14 && original.Make is { } make)
        {
            if (make.Contains("Samsung", StringComparison.OrdinalIgnoreCase))
            {
                if (_LooksLikeIfd(blob, littleEndian: true))
                    return new Layout(0, true);
                if (_LooksLikeIfd(blob, littleEndian: false))
                    return new Layout(0, false);
            }

            // Canon bodies are little-endian even when the Exif block is big-endian;
            // DJI bodies follow the Exif byte order.
            if (make.Contains("Canon", StringComparison.OrdinalIgnoreCase))
                return new Layout(0, true);
            if (make.Contains("DJI", StringComparison.OrdinalIgnoreCase) && _LooksLikeIfd(blob, original.LittleEndian))
                return new Layout(0, original.LittleEndian);
        }

        return null;
    }

    private static bool _LooksLikeIfd(byte[] blob, bool littleEndian)
    {
        if (blob.Length < 14) return false;
        var count = TiffIfd.ReadUInt16(blob, 0, littleEndian);
        var next = 2 + (count * 12);
        return count > 0 && count <= 80 && next + 4 <= blob.Length;
    }

    /// <summary>
    /// Walk one MakerNote IFD, translating pointers into the old MakerNote and recursing into
    /// the next IFD when it lies inside it.
    /// </summary>
    private static void _RelocateIfd(byte[] blob, Layout layout, uint originalTiffOffset,
                                     int delta, int extraBudget, HashSet<int> visited,
                                     byte[] originalTiff, MemoryStream extra, ref uint extraStart)
    {
        var ifdLocal = layout.IfdLocal;
        if (ifdLocal < 0 || !visited.Add(ifdLocal)) return;

        var makerNote = blob.AsSpan();
        var littleEndian = layout.IfdLittleEndian;
        var oldMakerNoteEnd = originalTiffOffset + (uint)blob.Length;

        var fields = new List<TiffIfd.Field>();
        if (!TiffIfd.TryReadFields(makerNote, (uint)ifdLocal, littleEndian, fields,
                                   out var nextIfdPointer, out var nextIfdFieldOffset))
            return;

        foreach (var field in fields)
        {
            // Values of four bytes or less are stored inline.  A pointer into the old MakerNote
            // is shifted by the measured delta; any other target is copied into the overflow
            // area and the pointer is redirected there.
            if (field.ByteCount <= 4) continue;
            var pointer = field.ValueOrPointer;
            if (pointer >= originalTiffOffset && pointer < oldMakerNoteEnd)
            {
                var newPointer = (long)pointer + delta;
                if (newPointer >= 0)
                    TiffIfd.WriteUInt32(makerNote, field.Offset + 8, (uint)newPointer, littleEndian);
            }
            else if (_TryAppendOverflow(originalTiff, pointer, field.ByteCount, extraBudget,
                                        extra, ref extraStart, out var appendedPointer))
            {
                TiffIfd.WriteUInt32(makerNote, field.Offset + 8, appendedPointer, littleEndian);
            }
        }

        if (nextIfdPointer < originalTiffOffset || nextIfdPointer >= oldMakerNoteEnd)
            return;
        var translated = (long)nextIfdPointer + delta;
        if (translated < 0) return;
        TiffIfd.WriteUInt32(makerNote, nextIfdFieldOffset, (uint)translated, littleEndian);

        _RelocateIfd(blob, layout with { IfdLocal = (int)(nextIfdPointer - originalTiffOffset) },
                     originalTiffOffset, delta, extraBudget, visited, originalTiff,
                     extra, ref extraStart);
    }

    private static bool _TryAppendOverflow(byte[] originalTiff, uint pointer,
                                           uint byteCount, int extraBudget,
                                           MemoryStream extra, ref uint extraStart,
                                           out uint extraOffset)
    {
        extraOffset = extraStart;
        if (pointer == 0 || byteCount > JpegSegments.MaxSegmentPayloadBytes || pointer > originalTiff.Length)
            return false;
        if (byteCount > originalTiff.Length - (int)pointer)
            return false;
        if (extra.Length + byteCount > extraBudget)
            return false;
        extra.Write(originalTiff, (int)pointer, (int)byteCount);
        extraStart += byteCount;
        return true;
    }

    private static byte[] _ReplaceBlob(byte[] jpeg, uint tiffOffset, byte[] blob)
    {
        var (segments, tail) = JpegSegments.Split(jpeg);
        var result = new List<JpegSegment>(segments.Count);
        var replaced = false;
        var exifHeader = JpegSegments.ExifApp1Header;

        foreach (var segment in segments)
        {
            if (!replaced && segment.Marker == JpegSegments.App1 &&
                segment.Payload.Length >= exifHeader.Length + tiffOffset + blob.Length &&
                segment.Payload.AsSpan(0, exifHeader.Length).SequenceEqual(exifHeader))
            {
                var payload = (byte[])segment.Payload.Clone();
                blob.CopyTo(payload.AsSpan(exifHeader.Length + (int)tiffOffset));
                result.Add(new JpegSegment(segment.Marker, payload));
                replaced = true;
            }
            else
            {
                result.Add(segment);
            }
        }

        return replaced ? JpegSegments.Rebuild(result, tail) : jpeg;
    }

    private static byte[] _AppendToExifTiff(byte[] jpeg, byte[] extra)
    {
        var (segments, tail) = JpegSegments.Split(jpeg);
        var result = new List<JpegSegment>(segments.Count);
        var patched = false;
        var exifHeader = JpegSegments.ExifApp1Header;

        foreach (var segment in segments)
        {
            if (!patched && segment.Marker == JpegSegments.App1 &&
                segment.Payload.Length >= exifHeader.Length &&
                segment.Payload.AsSpan(0, exifHeader.Length).SequenceEqual(exifHeader))
            {
                if (segment.Payload.Length + extra.Length > JpegSegments.MaxSegmentPayloadBytes)
                    return jpeg;
                var payload = new byte[segment.Payload.Length + extra.Length];
                segment.Payload.CopyTo(payload, 0);
                extra.CopyTo(payload.AsSpan(segment.Payload.Length));
                result.Add(new JpegSegment(segment.Marker, payload));
                patched = true;
            }
            else
            {
                result.Add(segment);
            }
        }

        return patched ? JpegSegments.Rebuild(result, tail) : jpeg;
    }
}
