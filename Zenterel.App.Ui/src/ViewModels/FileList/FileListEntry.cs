using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.Services.FileList;

namespace Zenterel.App.Ui.ViewModels.FileList;

/// <summary>One file or folder shown in the File List (every view mode binds the same entries).</summary>
public sealed class FileListEntry : ObservableObject
{
    private IImage? _thumbnail;

    public FileListEntry(FileListItemInfo info)
    {
        FullPath = info.FullPath;
        Name = Path.GetFileName(info.FullPath);
        IsFolder = info.IsFolder;
        LastWriteTime = info.LastWriteTime;
        Length = info.Length;
        Type = FileListPath.TypeText(Name, IsFolder);
        // Hidden and system entries (shown only when the option allows them) are dimmed, as in Explorer.
        ItemOpacity = (info.Attributes & (FileAttributes.Hidden | FileAttributes.System)) != 0 || Name.StartsWith('.') ? 0.55 : 1;
    }

    public string FullPath { get; }

    public string Name { get; }

    public bool IsFolder { get; }

    public DateTime LastWriteTime { get; }

    /// <summary>Bytes; null for a folder.</summary>
    public long? Length { get; }

    public string Type { get; }

    public string DateModifiedText => LastWriteTime.ToString("g");

    public string SizeText => FileListPath.SizeText(Length);

    /// <summary>The tile's second line: the type, and the size for a file.</summary>
    public string Description => IsFolder ? Type : $"{Type}, {SizeText}";

    public double ItemOpacity { get; }

    public IImage Icon => IsFolder ? FileListIcons.Folder : FileListIcons.File;

    /// <summary>The picture of the Thumbnails view: the image itself once loaded, else the icon.</summary>
    public IImage Thumbnail => _thumbnail ?? Icon;

    internal bool HasLoadedThumbnail => _thumbnail is not null;

    internal void SetThumbnail(IImage image)
    {
        _thumbnail = image;
        OnPropertyChanged(nameof(Thumbnail));
    }
}
