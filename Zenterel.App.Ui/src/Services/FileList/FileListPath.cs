using Zenterel.Utils;
using System.Text.RegularExpressions;

namespace Zenterel.App.Ui.Services.FileList;

/// <summary>One row of a folder listing, before it becomes a FileListEntry.</summary>
public sealed record FileListItemInfo(string FullPath, bool IsFolder, DateTime LastWriteTime, long? Length, FileAttributes Attributes);

/// <summary>
/// Paths and listing of the File List: a folder's entries filtered by the mask (files only), the exclude masks (files and
/// folders) and the hidden/system option.
/// </summary>
public static class FileListPath
{
    /// <summary>Whether <paramref name="path"/> names an existing folder on disk.</summary>
    public static bool IsFilesystemFolderPath(string? path) =>
        !string.IsNullOrWhiteSpace(path) && Path.IsPathFullyQualified(path) && Directory.Exists(path);

    /// <summary>A typed path as a full path: trimmed, quotes removed, "~" expanded, no trailing separator (roots keep theirs).</summary>
    public static string Normalize(string path)
    {
        string text = path.Trim().Trim('"');
        if (text == "~" || text.StartsWith("~/", StringComparison.Ordinal))
            text = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + text[1..];
        string full = Path.GetFullPath(text);
        string trimmed = Path.TrimEndingDirectorySeparator(full);
        return trimmed.Length == 0 ? full : trimmed;
    }

    /// <summary>The mask's parts ("*.jpg;*.png" → two); blank gives none.</summary>
    public static IReadOnlyList<string> SplitMask(string? mask) =>
        (mask ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

    /// <summary>A case-insensitive matcher for wildcard masks (* any run, ? one character); none gives null.</summary>
    public static Regex? MaskRegex(IEnumerable<string> masks) => WildcardMask.ToRegex(masks);

    /// <summary>
    /// The entries of <paramref name="folder"/>: folders always, files when their name matches <paramref name="mask"/>;
    /// names matching <paramref name="excludeMasks"/> and (unless <paramref name="includeHidden"/>) hidden or system
    /// entries and dot-names are left out. Throws the IO error when the folder can't be listed.
    /// </summary>
    public static IReadOnlyList<FileListItemInfo> List(string folder, string? mask, IReadOnlyList<string> excludeMasks, bool includeHidden)
    {
        Regex? include = MaskRegex([mask ?? string.Empty]);
        Regex? exclude = MaskRegex(excludeMasks);
        var items = new List<FileListItemInfo>();
        foreach (FileSystemInfo info in new DirectoryInfo(folder).EnumerateFileSystemInfos())
        {
            string name = info.Name;
            FileAttributes attributes;
            try
            {
                attributes = info.Attributes;
            }
            catch (IOException)
            {
                continue;
            }

            if (!includeHidden && ((attributes & (FileAttributes.Hidden | FileAttributes.System)) != 0 || name.StartsWith('.')))
                continue;
            if (exclude?.IsMatch(name) == true)
                continue;
            bool isFolder = (attributes & FileAttributes.Directory) != 0;
            if (!isFolder && include?.IsMatch(name) == false)
                continue;
            items.Add(new FileListItemInfo(info.FullName, isFolder, info.LastWriteTime, isFolder ? null : ((FileInfo)info).Length, attributes));
        }

        return items;
    }

    /// <summary>The Type column: "File folder", "JPG File" or "File".</summary>
    public static string TypeText(string name, bool isFolder)
    {
        if (isFolder)
            return "File folder";
        string extension = Path.GetExtension(name).TrimStart('.');
        return extension.Length == 0 ? "File" : extension.ToUpperInvariant() + " File";
    }

    /// <summary>The Size column: whole kilobytes rounded up ("0 KB" only for an empty file), as Explorer shows them.</summary>
    public static string SizeText(long? length) =>
        length is not { } bytes ? string.Empty : $"{(bytes + 1023) / 1024:N0} KB";
}
