using Zenterel.Models.Media;
using Zenterel.Models.Tags.Audio;
using Zenterel.Models.Tags.Image;

namespace Zenterel.Models.Rename;

/// <summary>
/// One file or folder as the Rename List sees it: path, timestamps, attributes, the list position and the lazily
/// loaded metadata. <see cref="RenameItem"/> keeps one for the disk state and a clone for the preview.
/// </summary>
public sealed class FileMeta
{
    private string _fullPath = string.Empty;

    public FileMeta(string fullPath)
    {
        FullPath = fullPath;
    }

    /// <summary>Absolute path; setting it also updates <see cref="DirectoryPath"/>.</summary>
    public string FullPath
    {
        get => _fullPath;
        set
        {
            ArgumentNullException.ThrowIfNull(value);
            _fullPath = value;
        }
    }

    /// <summary>Containing folder of <see cref="FullPath"/>.</summary>
    public string DirectoryPath
    {
        get => Path.GetDirectoryName(FullPath) ?? string.Empty;
        set => FullPath = Path.Combine(value, Name);
    }

    /// <summary>File name with extension.</summary>
    public string Name => Path.GetFileName(FullPath);

    /// <summary>Extension with its leading dot ("" when there is none or for a folder).</summary>
    public string Extension => IsDirectory ? string.Empty : Path.GetExtension(FullPath);

    public bool IsDirectory => (Attributes & FileAttributes.Directory) != 0;

    public FileAttributes Attributes { get; set; }

    public DateTime CreationTime { get; set; }

    public DateTime LastWriteTime { get; set; }

    public DateTime LastAccessTime { get; set; }

    public long Length { get; set; }

    /// <summary>Zero-based position in the whole Rename List.</summary>
    public int RenameListIndex { get; set; }

    /// <summary>Zero-based position among the list's items of the same folder.</summary>
    public int InFolderIndex { get; set; }

    public int RenameListTotalCount { get; set; }

    public int RenameListFolderSiblingCount { get; set; }

    public AudioTagOverlay AudioTagOverlay { get; set; } = new();

    public ImageTagOverlay ImageTagOverlay { get; set; } = new();

    public MediaProperties? Media { get; set; }

    public ImageProperties? Image { get; set; }

    public ExifData? Exif { get; set; }

    public PdfDocumentInfo? Pdf { get; set; }

    public EpubDocumentInfo? Epub { get; set; }

    public OfficeDocumentInfo? Office { get; set; }

    public GeoNamesInfo? GeoNames { get; set; }

    /// <summary>A copy whose overlays can be edited without touching this instance; read-only metadata is shared.</summary>
    public FileMeta Clone()
    {
        FileMeta copy = (FileMeta)MemberwiseClone();
        copy.AudioTagOverlay = AudioTagOverlay.Clone();
        copy.ImageTagOverlay = ImageTagOverlay.Clone();
        return copy;
    }

    /// <summary>Replaces one timestamp with the value <paramref name="update"/> computes from it.</summary>
    public void UpdateTimestamp(TimestampField field, Func<DateTime, DateTime> update)
    {
        ArgumentNullException.ThrowIfNull(update);
        switch (field)
        {
            case TimestampField.Creation:
                CreationTime = update(CreationTime);
                break;
            case TimestampField.Modified:
                LastWriteTime = update(LastWriteTime);
                break;
            case TimestampField.Access:
                LastAccessTime = update(LastAccessTime);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(field), field, null);
        }
    }

    /// <summary>The extension of <paramref name="path"/> without its dot.</summary>
    public static string ExtensionWithoutDot(string path) => Path.GetExtension(path).TrimStart('.');
}
