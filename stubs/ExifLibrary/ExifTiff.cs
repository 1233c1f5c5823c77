// Stand-in for ExifLibNet (ExifLibrary): reads the TIFF block of a JPEG's EXIF segment (IFD0, Exif sub-IFD,
// GPS IFD, Interop IFD, IFD1 with its thumbnail) into properties, and lays the properties out again as a
// new TIFF block in the given byte order, with entries sorted by tag id and all IFD pointers recomputed.
using System.Buffers.Binary;

namespace ExifLibrary;

internal static class ExifTiff
{
    private const ushort _ExifPointer = 0x8769;
    private const ushort _GpsPointer = 0x8825;
    private const ushort _InteropPointer = 0xA005;
    private const int _MaxEntries = 1000;

    /// <summary>Offset tags of IFD1 whose target bytes move with the block, with their length tags.</summary>
    private static readonly (ushort Offset, ushort Length)[] _OffsetPairs = [(0x0201, 0x0202), (0x0111, 0x0117)];

    private readonly record struct RawEntry(ushort Id, ushort Type, uint Count, uint ValueOrPointer, byte[]? Data);

    /// <summary>Reads <paramref name="tiff"/> into <paramref name="properties"/>; returns true for little-endian.</summary>
    internal static bool Read(ReadOnlySpan<byte> tiff, ExifPropertyCollection properties)
    {
        if (tiff.Length < 8) throw new NotValidExifFileException("The EXIF block is too short.");
        bool le;
        if (tiff[0] == 0x49 && tiff[1] == 0x49) le = true;
        else if (tiff[0] == 0x4D && tiff[1] == 0x4D) le = false;
        else throw new NotValidExifFileException("The EXIF block has no TIFF byte-order mark.");
        if (U16(tiff, 2, le) != 42) throw new NotValidExifFileException("The EXIF block has no TIFF marker 42.");

        var visited = new HashSet<uint>();
        var ifd0 = ReadIfd(tiff, U32(tiff, 4, le), le, visited, out var next)
            ?? throw new NotValidExifFileException("IFD0 of the EXIF block cannot be read.");
        uint? exif = null, gps = null, interop = null;
        _AddAll(ifd0, ExifTagNumbers.Ifd0, le, properties, ref exif, ref gps, ref interop);

        if (exif is { } exifOffset && ReadIfd(tiff, exifOffset, le, visited, out _) is { } exifEntries)
            _AddAll(exifEntries, ExifTagNumbers.Exif, le, properties, ref exif, ref gps, ref interop);
        if (gps is { } gpsOffset && ReadIfd(tiff, gpsOffset, le, visited, out _) is { } gpsEntries)
            _AddAll(gpsEntries, ExifTagNumbers.Gps, le, properties, ref exif, ref gps, ref interop);
        if (interop is { } interopOffset && ReadIfd(tiff, interopOffset, le, visited, out _) is { } interopEntries)
            _AddAll(interopEntries, ExifTagNumbers.Interop, le, properties, ref exif, ref gps, ref interop);

        if (next != 0 && ReadIfd(tiff, next, le, visited, out _) is { } ifd1)
        {
            foreach (var e in ifd1)
            {
                var pair = Array.FindIndex(_OffsetPairs, p => p.Offset == e.Id);
                if (pair >= 0 && e.Count == 1 && ifd1.Find(x => x.Id == _OffsetPairs[pair].Length) is { Count: 1 } lengthEntry)
                {
                    var offset = e.ValueOrPointer;
                    var length = lengthEntry.Type == 3 ? lengthEntry.ValueOrPointer >> (le ? 0 : 16) & 0xFFFF : lengthEntry.ValueOrPointer;
                    if (e.Type == 3) offset = le ? offset & 0xFFFF : offset >> 16;
                    if (offset <= tiff.Length && length <= tiff.Length - offset)
                    {
                        var tag = ExifTagNumbers.Make(ExifTagNumbers.Ifd1, e.Id);
                        properties.Add(new ExifOffsetData(tag, _OffsetPairs[pair].Length, tiff.Slice((int)offset, (int)length).ToArray()));
                    }

                    continue;
                }

                if (e.Data is not null) properties.Add(_Create(ExifTagNumbers.Ifd1, e, le));
            }
        }

        return le;
    }

    private static void _AddAll(List<RawEntry> entries, int ifd, bool le, ExifPropertyCollection properties,
        ref uint? exif, ref uint? gps, ref uint? interop)
    {
        foreach (var e in entries)
        {
            var tag = ExifTagNumbers.Make(ifd, e.Id);
            if (_IsPointer(ifd, e.Id))
            {
                if (e.Id == _ExifPointer) exif ??= e.ValueOrPointer;
                else if (e.Id == _GpsPointer) gps ??= e.ValueOrPointer;
                else interop ??= e.ValueOrPointer;
                properties.Add(new ExifUInt(tag, e.ValueOrPointer));
                continue;
            }

            if (e.Data is not null) properties.Add(_Create(ifd, e, le));
        }
    }

    private static bool _IsPointer(int ifd, ushort id)
        => (ifd == ExifTagNumbers.Ifd0 && id is _ExifPointer or _GpsPointer)
            || (ifd == ExifTagNumbers.Exif && id == _InteropPointer);

    private static ExifProperty _Create(int ifd, RawEntry e, bool le)
    {
        var tag = ExifTagNumbers.Make(ifd, e.Id);
        var type = (InterOpType)e.Type;
        var host = _Swap(e.Data!, e.Type, le);
        if (WindowsByteString.IsWindowsTag(tag) && type is InterOpType.BYTE or InterOpType.UNDEFINED)
            return new WindowsByteString(tag, WindowsByteString.Decode(host));
        if (type == InterOpType.ASCII)
        {
            var text = ExifAscii.Decode(host);
            return ExifPropertyCollection.IsDateTag(tag) && ExifDateTime.TryParse(text, out var dt)
                ? new ExifDateTime(tag, dt)
                : new ExifAscii(tag, text);
        }

        if (e.Count == 1)
        {
            switch (type)
            {
                case InterOpType.SHORT: return new ExifUShort(tag, BitConverter.ToUInt16(host, 0));
                case InterOpType.LONG: return new ExifUInt(tag, BitConverter.ToUInt32(host, 0));
                case InterOpType.RATIONAL: return new ExifURational(tag, BitConverter.ToUInt32(host, 0), BitConverter.ToUInt32(host, 4));
            }
        }

        return new ExifRawField(tag, new ExifInterOperability(e.Id, type, e.Count, host));
    }

    /// <summary>Reads one IFD's entries (value bytes resolved; null Data for an unknown type or a value out
    /// of range), or null when the directory itself is out of range or already seen.</summary>
    private static List<RawEntry>? ReadIfd(ReadOnlySpan<byte> tiff, uint offset, bool le, HashSet<uint> visited, out uint next)
    {
        next = 0;
        if (offset < 8 || offset > tiff.Length - 2 || !visited.Add(offset)) return null;
        int start = (int)offset;
        int count = U16(tiff, start, le);
        if (count > _MaxEntries || start + 2 + (count * 12) + 4 > tiff.Length) return null;
        next = U32(tiff, start + 2 + (count * 12), le);

        var entries = new List<RawEntry>(count);
        for (var i = 0; i < count; i++)
        {
            var at = start + 2 + (i * 12);
            var id = U16(tiff, at, le);
            var type = U16(tiff, at + 2, le);
            var n = U32(tiff, at + 4, le);
            var value = U32(tiff, at + 8, le);
            byte[]? data = null;
            var unit = TypeSize(type);
            if (unit != 0 && n <= int.MaxValue / unit)
            {
                var size = (int)(n * unit);
                if (size <= 4) data = tiff.Slice(at + 8, size).ToArray();
                else if (value <= tiff.Length && size <= tiff.Length - value) data = tiff.Slice((int)value, size).ToArray();
            }

            entries.Add(new RawEntry(id, type, n, value, data));
        }

        return entries;
    }

    /// <summary>Lays <paramref name="properties"/> out as a TIFF block, or returns null when there is
    /// nothing to write.</summary>
    internal static byte[]? Write(ExifPropertyCollection properties, bool le)
    {
        var ifds = new Dictionary<int, SortedDictionary<ushort, ExifProperty>>
        {
            [ExifTagNumbers.Ifd0] = [],
            [ExifTagNumbers.Exif] = [],
            [ExifTagNumbers.Gps] = [],
            [ExifTagNumbers.Interop] = [],
            [ExifTagNumbers.Ifd1] = [],
        };
        foreach (var p in properties.Items)
        {
            var ifd = ExifTagNumbers.IfdOf(p.Tag);
            var id = ExifTagNumbers.IdOf(p.Tag);
            if (!ifds.TryGetValue(ifd, out var fields)) continue;
            if (id is _ExifPointer or _GpsPointer or _InteropPointer) continue;
            fields[id] = p;
        }

        var ifd1 = ifds[ExifTagNumbers.Ifd1];
        foreach (var blob in ifd1.Values.OfType<ExifOffsetData>().ToList())
            ifd1[blob.LengthTagId] = new ExifUInt(ExifTagNumbers.Make(ExifTagNumbers.Ifd1, blob.LengthTagId), (uint)blob.Blob.Length);

        var hasInterop = ifds[ExifTagNumbers.Interop].Count > 0;
        var hasExif = hasInterop || ifds[ExifTagNumbers.Exif].Count > 0;
        var hasGps = ifds[ExifTagNumbers.Gps].Count > 0;
        var hasIfd1 = ifd1.Count > 0;
        if (!hasExif && !hasGps && !hasIfd1 && ifds[ExifTagNumbers.Ifd0].Count == 0) return null;

        var w = new Writer(le);
        w.Bytes(le ? "II"u8 : "MM"u8);
        w.U16(42);
        w.U32(8);

        var pointers0 = new List<ushort>();
        if (hasExif) pointers0.Add(_ExifPointer);
        if (hasGps) pointers0.Add(_GpsPointer);
        var (_, slots0, next0) = w.Ifd(ifds[ExifTagNumbers.Ifd0], pointers0);

        if (hasExif)
        {
            var (exifStart, slotsExif, _) = w.Ifd(ifds[ExifTagNumbers.Exif], hasInterop ? [_InteropPointer] : []);
            w.Patch(slots0[_ExifPointer], exifStart);
            if (hasInterop)
            {
                var (interopStart, _, _) = w.Ifd(ifds[ExifTagNumbers.Interop], []);
                w.Patch(slotsExif[_InteropPointer], interopStart);
            }
        }

        if (hasGps)
        {
            var (gpsStart, _, _) = w.Ifd(ifds[ExifTagNumbers.Gps], []);
            w.Patch(slots0[_GpsPointer], gpsStart);
        }

        if (hasIfd1)
        {
            var (ifd1Start, _, _) = w.Ifd(ifd1, []);
            w.Patch(next0, ifd1Start);
        }

        return w.ToArray();
    }

    /// <summary>Byte size of one element of a TIFF type, 0 for an unknown type.</summary>
    internal static int TypeSize(ushort type) => type switch
    {
        1 or 2 or 6 or 7 => 1,
        3 or 8 => 2,
        4 or 9 or 11 => 4,
        5 or 10 or 12 => 8,
        _ => 0,
    };

    /// <summary>Converts between file order and the host-order convention of <see cref="ExifInterOperability.Data"/>
    /// (SHORT, LONG, RATIONAL, SLONG, SRATIONAL units swapped when the orders differ; other types as they are).</summary>
    private static byte[] _Swap(byte[] data, ushort type, bool fileLittleEndian)
    {
        var unit = type switch { 3 => 2, 4 or 5 or 9 or 10 => 4, _ => 0 };
        if (unit == 0 || fileLittleEndian == BitConverter.IsLittleEndian) return data;
        var copy = (byte[])data.Clone();
        for (var i = 0; i + unit <= copy.Length; i += unit) Array.Reverse(copy, i, unit);
        return copy;
    }

    private static ushort U16(ReadOnlySpan<byte> d, int at, bool le)
        => le ? BinaryPrimitives.ReadUInt16LittleEndian(d[at..]) : BinaryPrimitives.ReadUInt16BigEndian(d[at..]);

    private static uint U32(ReadOnlySpan<byte> d, int at, bool le)
        => le ? BinaryPrimitives.ReadUInt32LittleEndian(d[at..]) : BinaryPrimitives.ReadUInt32BigEndian(d[at..]);

    /// <summary>A growing TIFF buffer in one byte order.</summary>
    private sealed class Writer(bool le)
    {
        private readonly List<byte> _buffer = [];

        internal void Bytes(ReadOnlySpan<byte> bytes)
        {
            foreach (var b in bytes) _buffer.Add(b);
        }

        internal void U16(ushort v)
        {
            Span<byte> s = stackalloc byte[2];
            if (le) BinaryPrimitives.WriteUInt16LittleEndian(s, v);
            else BinaryPrimitives.WriteUInt16BigEndian(s, v);
            Bytes(s);
        }

        internal void U32(uint v)
        {
            Span<byte> s = stackalloc byte[4];
            if (le) BinaryPrimitives.WriteUInt32LittleEndian(s, v);
            else BinaryPrimitives.WriteUInt32BigEndian(s, v);
            Bytes(s);
        }

        internal void Patch(int at, uint v)
        {
            Span<byte> s = stackalloc byte[4];
            if (le) BinaryPrimitives.WriteUInt32LittleEndian(s, v);
            else BinaryPrimitives.WriteUInt32BigEndian(s, v);
            for (var i = 0; i < 4; i++) _buffer[at + i] = s[i];
        }

        private void _Align()
        {
            if ((_buffer.Count & 1) != 0) _buffer.Add(0);
        }

        /// <summary>Writes one IFD (entries sorted by id, <paramref name="pointers"/> as LONG placeholders)
        /// followed by its out-of-line values. Returns the IFD's own offset, the position of each pointer's
        /// value field by pointer id, and the position of the next-IFD link.</summary>
        internal (uint Start, Dictionary<ushort, int> Slots, int NextLink) Ifd(SortedDictionary<ushort, ExifProperty> fields, List<ushort> pointers)
        {
            _Align();
            var start = _buffer.Count;
            var all = new SortedDictionary<ushort, ExifInterOperability?>();
            foreach (var (id, p) in fields) all[id] = p.Interoperability;
            foreach (var id in pointers) all[id] = null;

            var slots = new Dictionary<ushort, int>();
            U16((ushort)all.Count);
            var pending = new List<(int Slot, byte[] Data)>();
            foreach (var (id, interop) in all)
            {
                U16(id);
                if (interop is null)
                {
                    U16((ushort)InterOpType.LONG);
                    U32(1);
                    slots[id] = _buffer.Count;
                    U32(0);
                    continue;
                }

                var blob = fields[id] as ExifOffsetData;
                U16((ushort)interop.TypeID);
                U32(interop.Count);
                var data = blob?.Blob ?? _Swap(interop.Data, (ushort)interop.TypeID, le);
                if (blob is null && data.Length <= 4)
                {
                    Bytes(data);
                    for (var i = data.Length; i < 4; i++) _buffer.Add(0);
                }
                else
                {
                    pending.Add((_buffer.Count, data));
                    U32(0);
                }
            }

            var nextLink = _buffer.Count;
            U32(0);
            foreach (var (slot, data) in pending)
            {
                _Align();
                Patch(slot, (uint)_buffer.Count);
                Bytes(data);
            }

            return ((uint)start, slots, nextLink);
        }

        internal byte[] ToArray() => [.. _buffer];
    }
}
