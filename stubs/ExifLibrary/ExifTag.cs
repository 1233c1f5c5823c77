// Stand-in for ExifLibNet (ExifLibrary): the tag numbering, TIFF field types, byte order and fraction types
// used by 003's ExifPacketIo. A tag value is "IFD base + TIFF tag id": IFD0 = 100000, Exif = 200000,
// GPS = 300000, Interop = 400000, IFD1 (thumbnail) = 500000; 1000000 is the GIF comment.
namespace ExifLibrary;

/// <summary>An EXIF tag: IFD base (100000 per IFD) plus the TIFF tag id.</summary>
public enum ExifTag
{
    // IFD0
    ImageDescription = 100000 + 0x010E,
    Model = 100000 + 0x0110,
    Software = 100000 + 0x0131,
    DateTime = 100000 + 0x0132,
    Artist = 100000 + 0x013B,
    Copyright = 100000 + 0x8298,
    EXIFIFDPointer = 100000 + 0x8769,
    GPSIFDPointer = 100000 + 0x8825,
    WindowsTitle = 100000 + 0x9C9B,
    WindowsComment = 100000 + 0x9C9C,
    WindowsAuthor = 100000 + 0x9C9D,
    WindowsKeywords = 100000 + 0x9C9E,
    WindowsSubject = 100000 + 0x9C9F,

    // Exif sub-IFD
    ExposureTime = 200000 + 0x829A,
    FNumber = 200000 + 0x829D,
    ISOSpeedRatings = 200000 + 0x8827,
    DateTimeOriginal = 200000 + 0x9003,
    DateTimeDigitized = 200000 + 0x9004,
    FocalLength = 200000 + 0x920A,
    InteroperabilityIFDPointer = 200000 + 0xA005,
    FocalLengthIn35mmFilm = 200000 + 0xA405,
}

/// <summary>TIFF field type codes.</summary>
public enum InterOpType : ushort
{
    BYTE = 1,
    ASCII = 2,
    SHORT = 3,
    LONG = 4,
    RATIONAL = 5,
    SBYTE = 6,
    UNDEFINED = 7,
    SSHORT = 8,
    SLONG = 9,
    SRATIONAL = 10,
    FLOAT = 11,
    DOUBLE = 12,
}

/// <summary>Holder of the byte-order enum.</summary>
public static class BitConverterEx
{
    /// <summary>Byte order of a TIFF block.</summary>
    public enum ByteOrder
    {
        LittleEndian,
        BigEndian,
    }
}

/// <summary>Holder of the fraction types.</summary>
public static class MathEx
{
    /// <summary>An unsigned 32-bit fraction (EXIF RATIONAL).</summary>
    public readonly struct UFraction32 : IEquatable<UFraction32>
    {
        public UFraction32(uint numerator, uint denominator)
        {
            Numerator = numerator;
            Denominator = denominator;
        }

        public uint Numerator { get; }

        public uint Denominator { get; }

        public bool Equals(UFraction32 other) => Numerator == other.Numerator && Denominator == other.Denominator;

        public override bool Equals(object? obj) => obj is UFraction32 other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(Numerator, Denominator);

        public override string ToString() => $"{Numerator}/{Denominator}";
    }
}

/// <summary>Tag-number helpers (IFD base and TIFF id).</summary>
internal static class ExifTagNumbers
{
    internal const int Ifd0 = 100000;
    internal const int Exif = 200000;
    internal const int Gps = 300000;
    internal const int Interop = 400000;
    internal const int Ifd1 = 500000;
    internal const int Gif = 1000000;

    internal static int IfdOf(ExifTag tag) => (int)tag / 100000 * 100000;

    internal static ushort IdOf(ExifTag tag) => (ushort)((int)tag % 100000);

    internal static ExifTag Make(int ifd, ushort id) => (ExifTag)(ifd + id);
}
