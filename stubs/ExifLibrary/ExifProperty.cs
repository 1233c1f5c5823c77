// Stand-in for ExifLibNet (ExifLibrary): the EXIF property base class, the raw "interoperability" form
// (TIFF id, type, count, bytes) a property is written as, and the typed properties the reader creates.
// Interoperability data convention (matches 003's TiffIfd.ToSystemEndian): the units of SHORT, LONG,
// RATIONAL, SLONG and SRATIONAL are in host byte order; every other type's bytes are as they lie in the file.
using System.Globalization;
using System.Text;

namespace ExifLibrary;

/// <summary>One TIFF field in raw form: tag id, type, element count and value bytes.</summary>
public sealed class ExifInterOperability
{
    public ExifInterOperability(ushort tagId, InterOpType type, uint count, byte[] data)
    {
        ArgumentNullException.ThrowIfNull(data);
        TagID = tagId;
        TypeID = type;
        Count = count;
        Data = data;
    }

    public ushort TagID { get; }

    public InterOpType TypeID { get; }

    public uint Count { get; }

    public byte[] Data { get; }
}

/// <summary>An EXIF (or GIF comment) property addressed by its <see cref="ExifTag"/>.</summary>
public abstract class ExifProperty
{
    protected ExifProperty(ExifTag tag) => Tag = tag;

    public ExifTag Tag { get; }

    protected abstract object? _Value { get; set; }

    public object? Value
    {
        get => _Value;
        set => _Value = value;
    }

    /// <summary>The raw TIFF field this property is written as.</summary>
    public abstract ExifInterOperability Interoperability { get; }

    public override string ToString() => _Value?.ToString() ?? string.Empty;
}

/// <summary>An unsigned rational (RATIONAL, count 1).</summary>
public sealed class ExifURational : ExifProperty
{
    private MathEx.UFraction32 _value;

    public ExifURational(ExifTag tag, uint numerator, uint denominator) : base(tag)
        => _value = new MathEx.UFraction32(numerator, denominator);

    public new MathEx.UFraction32 Value
    {
        get => _value;
        set => _value = value;
    }

    protected override object? _Value
    {
        get => _value;
        set => _value = (MathEx.UFraction32)value!;
    }

    public override ExifInterOperability Interoperability
    {
        get
        {
            var data = new byte[8];
            BitConverter.TryWriteBytes(data.AsSpan(0, 4), _value.Numerator);
            BitConverter.TryWriteBytes(data.AsSpan(4, 4), _value.Denominator);
            return new ExifInterOperability(ExifTagNumbers.IdOf(Tag), InterOpType.RATIONAL, 1, data);
        }
    }
}

/// <summary>An EXIF date and time, stored as ASCII "yyyy:MM:dd HH:mm:ss".</summary>
public sealed class ExifDateTime : ExifProperty
{
    internal const string Format = "yyyy:MM:dd HH:mm:ss";
    private DateTime _value;

    internal ExifDateTime(ExifTag tag, DateTime value) : base(tag) => _value = value;

    public new DateTime Value
    {
        get => _value;
        set => _value = value;
    }

    protected override object? _Value
    {
        get => _value;
        set => _value = (DateTime)value!;
    }

    public override ExifInterOperability Interoperability
        => ExifAscii.Encode(Tag, _value.ToString(Format, CultureInfo.InvariantCulture));

    internal static bool TryParse(string text, out DateTime value)
        => DateTime.TryParseExact(text.Trim(), Format, CultureInfo.InvariantCulture, DateTimeStyles.None, out value);
}

/// <summary>An ASCII string (UTF-8 bytes plus a terminating NUL when written).</summary>
internal sealed class ExifAscii : ExifProperty
{
    private string _value;

    internal ExifAscii(ExifTag tag, string value) : base(tag) => _value = value;

    protected override object? _Value
    {
        get => _value;
        set => _value = value?.ToString() ?? string.Empty;
    }

    public override ExifInterOperability Interoperability => Encode(Tag, _value);

    internal static ExifInterOperability Encode(ExifTag tag, string text)
    {
        var bytes = Encoding.UTF8.GetBytes(text + "\0");
        return new ExifInterOperability(ExifTagNumbers.IdOf(tag), InterOpType.ASCII, (uint)bytes.Length, bytes);
    }

    internal static string Decode(ReadOnlySpan<byte> data)
    {
        var end = data.Length;
        while (end > 0 && data[end - 1] == 0) end--;
        data = data[..end];
        try
        {
            return new UTF8Encoding(false, true).GetString(data);
        }
        catch (DecoderFallbackException)
        {
            return Encoding.Latin1.GetString(data);
        }
    }
}

/// <summary>A Windows XP tag (XPTitle etc.): a UTF-16LE string stored as BYTE data with a NUL terminator.</summary>
internal sealed class WindowsByteString : ExifProperty
{
    private string _value;

    internal WindowsByteString(ExifTag tag, string value) : base(tag) => _value = value;

    protected override object? _Value
    {
        get => _value;
        set => _value = value?.ToString() ?? string.Empty;
    }

    public override ExifInterOperability Interoperability
    {
        get
        {
            var bytes = Encoding.Unicode.GetBytes(_value + "\0");
            return new ExifInterOperability(ExifTagNumbers.IdOf(Tag), InterOpType.BYTE, (uint)bytes.Length, bytes);
        }
    }

    internal static bool IsWindowsTag(ExifTag tag)
        => tag is ExifTag.WindowsTitle or ExifTag.WindowsComment or ExifTag.WindowsAuthor
            or ExifTag.WindowsKeywords or ExifTag.WindowsSubject;

    internal static string Decode(byte[] data)
    {
        var text = Encoding.Unicode.GetString(data, 0, data.Length & ~1);
        return text.TrimEnd('\0');
    }
}

/// <summary>An unsigned 16-bit value (SHORT, count 1).</summary>
internal sealed class ExifUShort : ExifProperty
{
    private ushort _value;

    internal ExifUShort(ExifTag tag, ushort value) : base(tag) => _value = value;

    protected override object? _Value
    {
        get => _value;
        set => _value = Convert.ToUInt16(value, CultureInfo.InvariantCulture);
    }

    public override ExifInterOperability Interoperability
        => new(ExifTagNumbers.IdOf(Tag), InterOpType.SHORT, 1, BitConverter.GetBytes(_value));
}

/// <summary>An unsigned 32-bit value (LONG, count 1; SHORT for the standard SHORT tags when it fits).</summary>
internal sealed class ExifUInt : ExifProperty
{
    private uint _value;

    internal ExifUInt(ExifTag tag, uint value) : base(tag) => _value = value;

    protected override object? _Value
    {
        get => _value;
        set => _value = Convert.ToUInt32(value, CultureInfo.InvariantCulture);
    }

    public override ExifInterOperability Interoperability
        => _value <= ushort.MaxValue && Tag is ExifTag.ISOSpeedRatings or ExifTag.FocalLengthIn35mmFilm
            ? new(ExifTagNumbers.IdOf(Tag), InterOpType.SHORT, 1, BitConverter.GetBytes((ushort)_value))
            : new(ExifTagNumbers.IdOf(Tag), InterOpType.LONG, 1, BitConverter.GetBytes(_value));
}

/// <summary>Any other field read from a file, kept as its raw type, count and bytes.</summary>
internal sealed class ExifRawField : ExifProperty
{
    private readonly ExifInterOperability _interop;

    internal ExifRawField(ExifTag tag, ExifInterOperability interop) : base(tag) => _interop = interop;

    protected override object? _Value
    {
        get
        {
            var d = _interop.Data;
            if (_interop.Count == 1)
            {
                switch (_interop.TypeID)
                {
                    case InterOpType.BYTE when d.Length >= 1: return d[0];
                    case InterOpType.SBYTE when d.Length >= 1: return (sbyte)d[0];
                    case InterOpType.SLONG when d.Length >= 4: return BitConverter.ToInt32(d, 0);
                }
            }

            return d;
        }
        set { }
    }

    public override ExifInterOperability Interoperability => _interop;
}

/// <summary>The bytes an IFD1 offset tag (thumbnail JPEG or single strip) points at; the offset is set on save.</summary>
internal sealed class ExifOffsetData : ExifProperty
{
    internal ExifOffsetData(ExifTag tag, ushort lengthTagId, byte[] blob) : base(tag)
    {
        LengthTagId = lengthTagId;
        Blob = blob;
    }

    internal ushort LengthTagId { get; }

    internal byte[] Blob { get; }

    protected override object? _Value
    {
        get => Blob;
        set { }
    }

    // The real value (an offset) is only known when the block is laid out.
    public override ExifInterOperability Interoperability
        => new(ExifTagNumbers.IdOf(Tag), InterOpType.LONG, 1, new byte[4]);
}
