using System.Buffers.Binary;
using System.Text.RegularExpressions;
using Zenterel.Models.Tags.Image;

namespace Zenterel.Metadata.Image.CameraFileNumber;

/// <summary>
/// Reads Canon's CFN from maker-note <c>FileInfo</c> or <c>CameraInfo</c> data, normalized to
/// <c>(directoryNumber, fileNumber)</c>. Returns <c>null</c> when the model isn't covered or the
/// bytes are absent.
/// </summary>
public static partial class CanonCameraFileNumber
{
    /// <summary>EOS 70D <c>CameraInfo</c> file-index u32 offset (bytes 691–694).</summary>
    private const int _Eos70DFileIndexOffset = 691;

    /// <summary>EOS 70D <c>CameraInfo</c> directory-index u32 offset (bytes 703–706).</summary>
    private const int _Eos70DDirectoryIndexOffset = 703;

    private const int _Int32Size = 4;

    private const int _FileIndexWrap = 10000;

    private const int _PackedFileInfoMinWords = 3;

    private const int _PackedFileInfoLowWordIndex = 1;

    private const int _PackedFileInfoHighWordIndex = 2;

    /// <summary>
    /// Normalizes a Canon FileInfo CFN into <c>(directoryNumber, fileNumber)</c>. <c>null</c>
    /// if <paramref name="model"/> isn't an EOS 20D/350D body, the data is shorter than three
    /// words, or the decoded file number is out of range.
    /// </summary>
    public static (int DirectoryNumber, int FileNumber)? TryReadPackedFileInfo(
        string? model, ReadOnlySpan<ushort> fileInfo
    )
    {
        if (!_IsPackedFileInfoModel(model) || fileInfo.Length < _PackedFileInfoMinWords)
        {
            return null;
        }

        /* Packed UInt32 from words 1 (low) and 2 (high). */
        var packed = fileInfo[_PackedFileInfoLowWordIndex] | (uint)fileInfo[_PackedFileInfoHighWordIndex] << 16;

        var combined = ((packed & 0xFFC0u) >> 6) * 10000u + (packed >> 16 & 0xFFu) + ((packed & 0x3Fu) << 8);
        var directory = (int)(combined / 10000u);
        var file = (int)(combined % 10000u);

        if (directory < 0 || file < 1 || file > 9999)
        {
            return null;
        }

        return (directory, file);
    }

    /// <summary>
    /// EOS 70D <c>CameraInfo</c> raw bytes → <c>(directoryNumber, fileNumber)</c>, from the
    /// little-endian file index at byte 691 and directory index at byte 703.
    /// Returns <c>null</c> when the model isn't EOS 70D or the slice is shorter than <c>707</c>
    /// bytes.
    /// </summary>
    public static (int DirectoryNumber, int FileNumber)? TryReadCameraInfo(
        string? model, ReadOnlySpan<byte> cameraInfo
    )
    {
        if (!_IsEos70D(model))
        {
            return null;
        }

        const int minimumLength = _Eos70DDirectoryIndexOffset + _Int32Size;

        if (cameraInfo.Length < minimumLength)
        {
            return null;
        }

        var fileIndex = BinaryPrimitives.ReadUInt32LittleEndian(cameraInfo.Slice(_Eos70DFileIndexOffset, _Int32Size));
        var directoryIndex =
            BinaryPrimitives.ReadUInt32LittleEndian(cameraInfo.Slice(_Eos70DDirectoryIndexOffset, _Int32Size));

        var file = fileIndex + 1L;
        var directory = (long)directoryIndex - 1L;

        if (file == _FileIndexWrap)
        {
            file = 1L;
            directory++;
        }

        if (directory is < 0 or > int.MaxValue || file is < 1 or > 9999)
        {
            return null;
        }

        return ((int)directory, (int)file);
    }

    private static bool _IsPackedFileInfoModel(string? model)
        => !string.IsNullOrWhiteSpace(model) && _PackedFileInfoModel().IsMatch(model);

    private static bool _IsEos70D(string? model)
    {
        if (string.IsNullOrWhiteSpace(model))
        {
            return false;
        }

        /* EXIF text may be space-padded; compare after TrimEnd. */
        return model.TrimEnd().EndsWith("EOS 70D", StringComparison.Ordinal);
    }

    [GeneratedRegex(@"\b(20D|350D|REBEL XT|Kiss Digital N)\b", RegexOptions.CultureInvariant)]
    private static partial Regex _PackedFileInfoModel();
}
