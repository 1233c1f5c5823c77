using System.Buffers.Binary;

namespace Zenterel.Metadata.Image.Tags;

#pragma warning disable SA1516 // Blank line after header
/// <summary>
/// Tolerant read-only views over a TIFF container.
/// </summary>
/// <remarks>
/// TiffIfd (<see cref="TiffIfd.TryReadFields"/> and <see cref="TiffIfd.TryFindIfdPointer"/>)
/// reads IFD structure under hardened limits so callers can enumerate fields directly. The
/// geometry (entry count, next link, inline and out-of-line value placement, and pointer
/// validation) follows the IFD layout defined by TIFF 6.0; malformed directories are capped
/// at <see cref="MaxEntryCount"/> entries.
/// </remarks>
internal static class TiffIfd
{
#pragma warning restore SA1516
    /// <summary>
    /// The Exif sub-IFD pointer tag.
    /// </summary>
    internal const int TagExifIfd = 0x8769;

    /// <summary>
    /// The GPS IFD pointer tag.
    /// </summary>
    internal const int TagGpsIfd = 0x8825;

    /// <summary>
    /// The interoperability IFD pointer tag.
    /// </summary>
    internal const int TagInteropIfd = 0xA005;

    /// <summary>
    /// The embedded-JPEG payload offset tag.
    /// </summary>
    internal const int TagJpegInterchangeFormat = 0x201;

    /// <summary>
    /// The embedded-JPEG payload byte-count tag.
    /// </summary>
    internal const int TagJpegInterchangeFormatLength = 0x202;

    /// <summary>
    /// The strip image-data offsets tag.
    /// </summary>
    internal const int TagStripOffsets = 0x111;

    /// <summary>
    /// The tile image-data offsets tag.
    /// </summary>
    internal const int TagTileOffsets = 0x144;

    /// <summary>
    /// The sub-IFD pointer-array tag.
    /// </summary>
    internal const int TagSubIfds = 0x14A;

    /// <summary>
    /// The per-directory entry-count cap.
    /// </summary>
    internal const int MaxEntryCount = 500;

    /// <summary>
    /// Primary-IFD marker used in the primary IFD scope records.
    /// </summary>
    internal const int IfdZeroth = 100000;

    /// <summary>
    /// Exif sub-IFD marker used in the primary IFD scope records.
    /// </summary>
    internal const int IfdExif = 200000;

    /// <summary>
    /// GPS IFD marker used in the primary IFD scope records.
    /// </summary>
    internal const int IfdGps = 300000;

    /// <summary>
    /// Interoperability IFD marker used in the primary IFD scope records.
    /// </summary>
    internal const int IfdInterop = 400000;

    /// <summary>
    /// Reads the TIFF payload from the APP1 Exif payload of a JPEG byte stream.
    /// </summary>
    /// <param name="jpeg">The JPEG file bytes.</param>
    /// <param name="tiff">Receives the TIFF structure when an Exif APP1 segment is present.</param>
    /// <returns><see langword="true"/> when a byte-order-marked TIFF payload is found; otherwise <see langword="false"/>.</returns>
    internal static bool TryReadJpegExif(byte[] jpeg, out Tiff tiff)
    {
        tiff = default;
        ArgumentNullException.ThrowIfNull(jpeg);

        // A structurally corrupt marker stream is treated as "not an Exif image" here, matching the
        // JPEG surface's own reader, which swallows malformed segments rather than propagating.
        byte[]? payload;
        try
        {
            payload = JpegSegments.FindExifApp1Payload(jpeg);
        }
        catch (InvalidDataException)
        {
            return false;
        }

        int headerLength = JpegSegments.ExifApp1Header.Length;
        if (payload is null || payload.Length < headerLength + 8)
        {
            return false;
        }

        // Inspect the TIFF byte-order mark and fixed marker directly.
        Span<byte> data = payload.AsSpan(headerLength);
        bool littleEndian;
        if (data[0] == 0x49 && data[1] == 0x49)
        {
            littleEndian = true;
        }
        else if (data[0] == 0x4D && data[1] == 0x4D)
        {
            littleEndian = false;
        }
        else
        {
            return false;
        }

        if (ReadUInt16(data, 2, littleEndian) != 42)
        {
            return false;
        }

        uint firstIfdOffset = ReadUInt32(data, 4, littleEndian);
        tiff = new Tiff(littleEndian, firstIfdOffset, data.ToArray());
        return true;
    }

    /// <summary>
    /// Gets a value indicating whether <paramref name="tag"/> is an Exif pointer tag the writer owns reinstalling.
    /// </summary>
    /// <param name="tag">The tag to test.</param>
    /// <returns>
    /// <see langword="true"/> for the Exif, GPS, interoperability, embedded-JPEG payload, strip, tile, and
    /// sub-IFD pointer tags; otherwise <see langword="false"/>.
    /// </returns>
    internal static bool IsPointerTag(int tag)
        => tag is TagStripOffsets or TagTileOffsets or TagSubIfds
            or TagJpegInterchangeFormat or TagJpegInterchangeFormatLength
            or TagExifIfd or TagGpsIfd or TagInteropIfd;

    /// <summary>
    /// Walks the reachable primary camera IFDs and returns the entries of each, in walk order and entry order.
    /// </summary>
    /// <param name="tiff">The TIFF structure to walk.</param>
    /// <returns>The scoped entries; empty when the container yields nothing readable.</returns>
    /// <remarks>
    /// The walk reads IFD0, the Exif sub-IFD reachable from IFD0, the interoperability IFD linked
    /// from within the Exif sub-IFD, and the GPS IFD reachable from IFD0. The next-directory link
    /// of IFD0 is not followed.
    /// </remarks>
    internal static IReadOnlyList<(int Ifd, Entry Entry)> ReadPrimaryIfds(Tiff tiff)
    {
        // Take one span so every pointer below follows one indexing base.
        Span<byte> span = tiff.Bytes.AsSpan();
        List<(int Ifd, Entry Entry)> rows = new();

        AppendIfd(span, tiff.Ifd0Offset, tiff.LittleEndian, IfdZeroth, rows);
        if (TryFindIfdPointer(span, tiff.Ifd0Offset, tiff.LittleEndian, TagExifIfd, out uint exifOffset))
        {
            // The Exif sub-IFD and the interoperability IFD linked from it get fixed scopes
            // of 200000 and 400000.
            AppendIfd(span, exifOffset, tiff.LittleEndian, IfdExif, rows);
            if (TryFindIfdPointer(span, exifOffset, tiff.LittleEndian, TagInteropIfd, out uint interopOffset))
            {
                AppendIfd(span, interopOffset, tiff.LittleEndian, IfdInterop, rows);
            }
        }

        if (TryFindIfdPointer(span, tiff.Ifd0Offset, tiff.LittleEndian, TagGpsIfd, out uint gpsOffset))
        {
            AppendIfd(span, gpsOffset, tiff.LittleEndian, IfdGps, rows);
        }

        return rows;
    }

    /// <summary>
    /// Reverses the bytes of each multi-byte unit of primitives whose byte order the file fixes, so the
    /// values read correctly for the host endianness.
    /// </summary>
    /// <param name="type">The EXIF type code of the entry.</param>
    /// <param name="fileData">The raw little- or big-endian value bytes.</param>
    /// <param name="fileLittleEndian">Whether <paramref name="fileData"/> is little-endian.</param>
    /// <returns>
    /// The bytes as given when the file order and host agree, or for types other than SHORT, LONG,
    /// RATIONAL, SLONG, and SRATIONAL; otherwise a copy with each SHORT unit or 32-bit unit reversed.
    /// </returns>
    internal static byte[] ToSystemEndian(ushort type, byte[] fileData, bool fileLittleEndian)
    {
        ArgumentNullException.ThrowIfNull(fileData);

        int unit = SwapUnit(type);
        if (unit == 0 || fileLittleEndian == BitConverter.IsLittleEndian)
        {
            return fileData;
        }

        byte[] swapped = (byte[])fileData.Clone();
        for (int i = 0; i + unit <= swapped.Length; i += unit)
        {
            Array.Reverse(swapped, i, unit);
        }

        return swapped;
    }

    /// <summary>
    /// Finds a value-or-pointer field by tag id in the directory at <paramref name="ifdOffset"/>.
    /// </summary>
    /// <param name="tiff">The whole TIFF payload; offsets resolve against it.</param>
    /// <param name="ifdOffset">The directory start offset.</param>
    /// <param name="littleEndian">The payload byte order.</param>
    /// <param name="tagId">The tag id to find.</param>
    /// <param name="pointer">Receives the byte offset of the tagged value.</param>
    /// <returns><see langword="true"/> when the tag is present; otherwise <see langword="false"/>.</returns>
    internal static bool TryFindIfdPointer(
        ReadOnlySpan<byte> tiff,
        uint ifdOffset,
        bool littleEndian,
        int tagId,
        out uint pointer)
        => TryFindIfdPointer(tiff, ifdOffset, littleEndian, tagId, out pointer, out _);

    /// <summary>
    /// Reads the IFD fields of the directory at <paramref name="ifdOffset"/> under the hardened limits,
    /// returning each entry with its element count, byte count, and value-or-pointer word.
    /// </summary>
    /// <param name="tiff">The whole TIFF payload; offsets resolve against it.</param>
    /// <param name="ifdOffset">The directory start offset.</param>
    /// <param name="littleEndian">The payload byte order.</param>
    /// <param name="fields">Receives the directory fields, cleared first; left empty when the directory is unreadable.</param>
    /// <param name="nextIfd">Receives the next-directory link offset; <c>0</c> when the directory is unreadable.</param>
    /// <param name="entriesEnd">Receives the offset of the entry table's end, where the next-link dword starts.</param>
    /// <returns>
    /// <see langword="true"/> when the directory is within bounds and its entry count is within the cap;
    /// otherwise <see langword="false"/>.
    /// </returns>
    internal static bool TryReadFields(
        ReadOnlySpan<byte> tiff,
        uint ifdOffset,
        bool littleEndian,
        List<Field> fields,
        out uint nextIfd,
        out int entriesEnd)
    {
        ArgumentNullException.ThrowIfNull(fields);
        fields.Clear();
        if (!TryReadDirectory(tiff, ifdOffset, littleEndian, out int start, out ushort count, out entriesEnd, out nextIfd))
        {
            return false;
        }

        for (int i = 0; i < count; i++)
        {
            int entry = start + 2 + (i * 12);
            ushort type = ReadUInt16(tiff, entry + 2, littleEndian);
            uint number = ReadUInt32(tiff, entry + 4, littleEndian);
            ushort unit = TypeSize(type);

            // uint.MaxValue * 8 overflows uint, so validate before the unit multiply.
            if (unit == 0 || number > int.MaxValue / unit)
            {
                continue;
            }

            fields.Add(new Field(
                ReadUInt16(tiff, entry, littleEndian),
                type,
                number,
                number * unit,
                ReadUInt32(tiff, entry + 8, littleEndian),
                entry));
        }

        return true;
    }

    /// <summary>
    /// Finds a value-or-pointer field by tag id and also reports its byte count.
    /// </summary>
    /// <param name="tiff">The whole TIFF payload; offsets resolve against it.</param>
    /// <param name="ifdOffset">The directory start offset.</param>
    /// <param name="littleEndian">The payload byte order.</param>
    /// <param name="tagId">The tag id to find.</param>
    /// <param name="pointer">Receives the byte offset of the tagged value.</param>
    /// <param name="byteCount">Receives the byte count of the tagged value.</param>
    /// <returns><see langword="true"/> when the tag is present with a non-zero byte count; otherwise <see langword="false"/>.</returns>
    internal static bool TryFindIfdPointer(
        ReadOnlySpan<byte> tiff,
        uint ifdOffset,
        bool littleEndian,
        int tagId,
        out uint pointer,
        out uint byteCount)
    {
        pointer = 0;
        byteCount = 0;

        List<Field> fields = new();
        if (!TryReadFields(tiff, ifdOffset, littleEndian, fields, out _, out _))
        {
            return false;
        }

        foreach (Field field in fields)
        {
            if (field.Tag != tagId)
            {
                continue;
            }

            if (field.ByteCount == 0)
            {
                return false;
            }

            // Two words, value-or-pointer and byte count: the operands a caller
            // bounds-checks a (position, capacity) pair against host buffers.
            pointer = field.ValueOrPointer;
            byteCount = field.ByteCount;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Gets the byte size of one element of an EXIF type: BYTE, ASCII, SBYTE, and UNDEFINED are 1;
    /// SHORT and SSHORT are 2; LONG, SLONG, and FLOAT are 4; RATIONAL, SRATIONAL, and DOUBLE are 8.
    /// </summary>
    /// <param name="type">The EXIF type code.</param>
    /// <returns>The byte size, or <c>0</c> for an unknown type.</returns>
    internal static ushort TypeSize(ushort type) => type switch
    {
        1 or 2 or 6 or 7 => 1,
        3 or 8 => 2,
        4 or 9 or 11 => 4,
        5 or 10 or 12 => 8,
        _ => 0,
    };

    /// <summary>
    /// Reads a 16-bit value from a TIFF container in the given byte order.
    /// </summary>
    /// <param name="data">The buffer to read from.</param>
    /// <param name="offset">The byte offset of the value; the caller bounds-checks the two bytes.</param>
    /// <param name="littleEndian">Whether the container is little-endian.</param>
    /// <returns>The 16-bit value.</returns>
    internal static ushort ReadUInt16(ReadOnlySpan<byte> data, int offset, bool littleEndian)
    {
        ReadOnlySpan<byte> field = data.Slice(offset, 2);
        return littleEndian
            ? BinaryPrimitives.ReadUInt16LittleEndian(field)
            : BinaryPrimitives.ReadUInt16BigEndian(field);
    }

    /// <summary>
    /// Reads a 32-bit value from a TIFF container in the given byte order.
    /// </summary>
    /// <param name="data">The buffer to read from.</param>
    /// <param name="offset">The byte offset of the value; the caller bounds-checks the four bytes.</param>
    /// <param name="littleEndian">Whether the container is little-endian.</param>
    /// <returns>The 32-bit value.</returns>
    internal static uint ReadUInt32(ReadOnlySpan<byte> data, int offset, bool littleEndian)
    {
        ReadOnlySpan<byte> field = data.Slice(offset, 4);
        return littleEndian
            ? BinaryPrimitives.ReadUInt32LittleEndian(field)
            : BinaryPrimitives.ReadUInt32BigEndian(field);
    }

    /// <summary>
    /// Writes a 32-bit value into a TIFF container in the given byte order.
    /// </summary>
    /// <param name="data">The buffer to write to.</param>
    /// <param name="offset">The byte offset of the value; the caller bounds-checks the four bytes.</param>
    /// <param name="value">The 32-bit value to write.</param>
    /// <param name="littleEndian">Whether the container is little-endian.</param>
    internal static void WriteUInt32(Span<byte> data, int offset, uint value, bool littleEndian)
    {
        Span<byte> field = data.Slice(offset, 4);
        if (littleEndian)
        {
            BinaryPrimitives.WriteUInt32LittleEndian(field, value);
        }
        else
        {
            BinaryPrimitives.WriteUInt32BigEndian(field, value);
        }
    }

    private static bool TryReadDirectory(
        ReadOnlySpan<byte> tiff,
        uint ifdOffset,
        bool littleEndian,
        out int start,
        out ushort count,
        out int entriesEnd,
        out uint nextIfd)
    {
        start = 0;
        count = 0;
        entriesEnd = 0;
        nextIfd = 0;

        // IFD offsets in arbitrary data can approach 4 GiB; validate before the int cast.
        if (ifdOffset > tiff.Length - 2)
        {
            return false;
        }

        start = (int)ifdOffset;
        count = ReadUInt16(tiff, start, littleEndian);
        entriesEnd = start + 2 + (count * 12);
        if (count == 0 || count > MaxEntryCount || entriesEnd + 4 > tiff.Length)
        {
            return false;
        }

        nextIfd = ReadUInt32(tiff, entriesEnd, littleEndian);
        return true;
    }

    private static void AppendIfd(
        ReadOnlySpan<byte> tiff,
        uint ifdOffset,
        bool littleEndian,
        int ifd,
        List<(int Ifd, Entry Entry)> rows)
    {
        List<Field> fields = new();
        if (!TryReadFields(tiff, ifdOffset, littleEndian, fields, out _, out _))
        {
            return;
        }

        foreach (Field field in fields)
        {
            int size = (int)field.ByteCount;
            byte[] data;
            if (size == 0)
            {
                data = Array.Empty<byte>();
            }
            else if (size <= 4)
            {
                data = tiff.Slice(field.Offset + 8, size).ToArray();
            }
            else
            {
                if (field.ValueOrPointer > tiff.Length
                    || size > tiff.Length - (int)field.ValueOrPointer)
                {
                    continue;
                }

                data = tiff.Slice((int)field.ValueOrPointer, size).ToArray();
            }

            rows.Add((ifd, new Entry(field.Tag, field.Type, field.Count, data)));
        }
    }

    private static int SwapUnit(ushort type) => type switch
    {
        3 => 2,
        4 or 5 or 9 or 10 => 4,
        _ => 0,
    };

    /// <summary>
    /// One hardened IFD field: the entry header words and the byte offset of the entry within the
    /// TIFF container.
    /// </summary>
    /// <param name="Tag">The tag id of the field.</param>
    /// <param name="Type">The EXIF type code of the field.</param>
    /// <param name="Count">The element count of the field.</param>
    /// <param name="ByteCount">The byte count of the field; validated not to overflow.</param>
    /// <param name="ValueOrPointer">The inline value (counts up to four bytes) or byte offset of the tagged value.</param>
    /// <param name="Offset">The byte offset of the entry within the TIFF container.</param>
    internal readonly record struct Field(
        ushort Tag,
        ushort Type,
        uint Count,
        uint ByteCount,
        uint ValueOrPointer,
        int Offset);

    /// <summary>
    /// One IFD field with its value bytes resolved from the container.
    /// </summary>
    /// <param name="Tag">The tag id of the field.</param>
    /// <param name="Type">The EXIF type code of the field.</param>
    /// <param name="Count">The element count of the field.</param>
    /// <param name="Data">The raw value bytes in the container's byte order.</param>
    internal readonly record struct Entry(ushort Tag, ushort Type, uint Count, byte[] Data);

    /// <summary>
    /// A TIFF container carried by a host file (a JPEG APP1 Exif payload), copied out so the host
    /// file bytes are not aliased after the reader returns.
    /// </summary>
    /// <param name="LittleEndian">Whether the container is little-endian.</param>
    /// <param name="Ifd0Offset">The offset of IFD0.</param>
    /// <param name="Bytes">The container bytes.</param>
    internal readonly record struct Tiff(bool LittleEndian, uint Ifd0Offset, byte[] Bytes);
}
