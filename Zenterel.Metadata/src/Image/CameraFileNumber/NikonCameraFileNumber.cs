using System.Buffers.Binary;

namespace Zenterel.Metadata.Image.CameraFileNumber;

/// <summary>
/// Reads Nikon DSLR's CFN from maker-note <c>FileInfo</c>, normalized to
/// <c>(directoryNumber, fileNumber)</c>: directory number at offset 6, file number at offset 8.
/// </summary>
public static class NikonCameraFileNumber
{
    private const int _DirectoryNumberOffset = 6;
    private const int _FileNumberOffset = 8;

    private const int _MinLength = _FileNumberOffset + sizeof(ushort);

    private const int _MaxDirectoryNumber = 999;
    private const int _MaxFileNumber = 9999;

    /// <summary>
    /// Normalizes a Nikon FileInfo CFN into <c>(directoryNumber, fileNumber)</c>. <c>null</c>
    /// if bytes can't carry a CFN or a decoded number is out of range. Tries a little-endian
    /// read first, then falls back to big-endian.
    /// </summary>
    public static (int DirectoryNumber, int FileNumber)? TryReadFileInfo(ReadOnlySpan<byte> fileInfo)
    {
        return TryReadFileInfo(fileInfo, true) ?? TryReadFileInfo(fileInfo, false);
    }

    /// <summary>
    /// Decodes with the chosen byte order only. <c>null</c> if bytes can't carry a CFN or a
    /// decoded number is out of range.
    /// </summary>
    /// <param name="fileInfo">The MakerNoteNikon FileInfo bytes</param>
    /// <param name="littleEndian">True if the MakerNoteNikon FileInfo is written in a little-endian byte order, false if big.</param>
    public static (int DirectoryNumber, int FileNumber)? TryReadFileInfo(
        ReadOnlySpan<byte> fileInfo, bool littleEndian
    )
    {
        if (fileInfo.Length < _MinLength)
        {
            return null;
        }

        var directoryNumber = _ReadUInt16(fileInfo.Slice(_DirectoryNumberOffset, sizeof(ushort)),
            littleEndian);
        var fileNumber = _ReadUInt16(fileInfo.Slice(_FileNumberOffset, sizeof(ushort)), littleEndian);

        if (directoryNumber is < 1 or > _MaxDirectoryNumber || fileNumber is < 1 or > _MaxFileNumber)
        {
            return null;
        }

        return (directoryNumber, fileNumber);
    }

    private static ushort _ReadUInt16(ReadOnlySpan<byte> slice, bool littleEndian)
        => littleEndian
            ? BinaryPrimitives.ReadUInt16LittleEndian(slice)
            : BinaryPrimitives.ReadUInt16BigEndian(slice);
}
