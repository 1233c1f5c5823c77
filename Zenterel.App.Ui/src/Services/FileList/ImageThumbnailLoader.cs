using Avalonia.Media;
using Avalonia.Media.Imaging;

namespace Zenterel.App.Ui.Services.FileList;

/// <summary>A small decoded copy of an image file for a thumbnail, or null when it cannot be decoded.</summary>
public static class ImageThumbnailLoader
{
    /// <summary>Files larger than this are not decoded for a thumbnail.</summary>
    private const long MaxFileSize = 64L * 1024 * 1024;

    /// <summary>The image at <paramref name="path"/> decoded to <paramref name="width"/> pixels wide.</summary>
    public static IImage? TryLoad(string path, long fileSize, int width)
    {
        if (fileSize <= 0 || fileSize > MaxFileSize)
        {
            return null;
        }

        try
        {
            using FileStream stream = File.OpenRead(path);
            return Bitmap.DecodeToWidth(stream, width);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or ArgumentException or InvalidOperationException or NotSupportedException)
        {
            return null;
        }
    }
}
