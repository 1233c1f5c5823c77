using Avalonia;
using Avalonia.Media;
using Avalonia.Media.Imaging;

namespace Zenterel.App.Ui.Services.FileList;

/// <summary>
/// The File List's pictures: a vector folder or file icon (drawn, so it scales to every view) and image thumbnails.
/// Icons are made on first use, on the UI thread.
/// </summary>
public static class FileListIcons
{
    private static readonly string[] s_thumbnailExtensions = [".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp", ".ico"];
    private static IImage? s_folder;
    private static IImage? s_file;

    public static IImage Folder => s_folder ??= _Icon("M2,5 L2,20 L22,20 L22,7 L11,7 L9,5 Z", 0xFFE8B64Bu, 0xFFB08423u);

    public static IImage File => s_file ??= _Icon("M5,2 L14,2 L19,7 L19,22 L5,22 Z M14,2 L14,7 L19,7", 0xFFFFFFFFu, 0xFF7A7A7Au);

    public static bool HasThumbnail(string path) =>
        s_thumbnailExtensions.Contains(Path.GetExtension(path), StringComparer.OrdinalIgnoreCase);

    /// <summary>A thumbnail <paramref name="width"/> pixels wide, or null when the file is no readable image.</summary>
    public static Bitmap? TryLoadThumbnail(string path, int width)
    {
        try
        {
            using var stream = System.IO.File.OpenRead(path);
            return Bitmap.DecodeToWidth(stream, width, BitmapInterpolationMode.MediumQuality);
        }
        catch (Exception ex) when (ex is not OutOfMemoryException)
        {
            return null;
        }
    }

    private static IImage _Icon(string pathData, uint fill, uint stroke) =>
        new DrawingImage(new GeometryDrawing
        {
            Geometry = Geometry.Parse(pathData),
            Brush = new SolidColorBrush(fill),
            Pen = new Pen(new SolidColorBrush(stroke), 1.2),
        });
}
