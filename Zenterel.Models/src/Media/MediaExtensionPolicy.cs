/*
 * Keeps a case-insensitive set of extensions for each metadata family. EnsureSupported checks one
 * extension against its family's set and throws a UserException listing the accepted ones. The
 * extension may come with or without its leading dot, and null counts as unsupported.
 */
namespace Zenterel.Models.Media;

/// <summary>The kinds of metadata a file extension must support before a reader opens the file.</summary>
public enum MediaExtensionFamily
{
    Image,
    ImageTags,
    Pdf,
    Epub,
    Office,
    Audio,
}

/// <summary>Which file extensions each metadata reader accepts.</summary>
public static class MediaExtensionPolicy
{
    /// <summary>
    /// Every MediaExtensionFamily member needs an entry here. A family without one would make the
    /// indexer in _IsSupported throw KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<MediaExtensionFamily, HashSet<string>> s_extensions = new()
    {
        [MediaExtensionFamily.Image] = _Set("jpg", "jpeg", "jpe", "jfif", "png", "gif", "bmp", "webp", "tif", "tiff", "heic", "heif"),
        [MediaExtensionFamily.ImageTags] = _Set("jpg", "jpeg", "jpe", "jfif", "png", "gif"),
        [MediaExtensionFamily.Pdf] = _Set("pdf"),
        [MediaExtensionFamily.Epub] = _Set("epub"),
        [MediaExtensionFamily.Office] = _Set("docx", "docm", "dotx", "xlsx", "xlsm", "xltx", "pptx", "pptm", "potx"),
        [MediaExtensionFamily.Audio] = _Set(
            "mp3", "flac", "ogg", "oga", "opus", "wav", "aif", "aiff", "ape", "wv", "mpc", "m4a", "m4b", "mp4", "m4v",
            "mov", "wma", "wmv", "asf", "mkv", "webm"),
    };

    /// <summary>
    /// For example ".JPG" is trimmed to "JPG" and matches "jpg" through the set's OrdinalIgnoreCase
    /// comparer. TrimStart drops every leading dot, not just one.
    /// </summary>
    private static bool _IsSupported(MediaExtensionFamily family, string? extensionWithoutDot) =>
        extensionWithoutDot is not null && s_extensions[family].Contains(extensionWithoutDot.TrimStart('.'));

    /// <summary>Throws a <see cref="UserException"/> when the extension is not one the family's reader handles.</summary>
    public static void EnsureSupported(MediaExtensionFamily family, string? extensionWithoutDot)
    {
        if (!_IsSupported(family, extensionWithoutDot))
        {
            // For Pdf and "txt" the message reads "The file type '.txt' is not supported here
            // (Pdf); supported: .pdf." The list is sorted ordinally so it reads the same on every
            // run.
            throw new UserException(
                $"The file type '.{extensionWithoutDot}' is not supported here ({family}); supported: "
                + string.Join(", ", s_extensions[family].Order(StringComparer.Ordinal).Select(e => "." + e)) + ".");
        }
    }

    private static HashSet<string> _Set(params string[] extensions) => new(extensions, StringComparer.OrdinalIgnoreCase);
}
