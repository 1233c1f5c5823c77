/*
 * Builds a FileMeta of a file or folder's timestamps, attributes and size, and wraps it in a
 * RenameItem when only a path is given. OnDiskCasingCache rebuilds a full path with each segment
 * in its on-disk letter case, resolving parents first, down from the root, and listing each folder
 * once per cache instance. Listings are never reread, so entries renamed after a folder was listed
 * stay unseen.
 */
using Zenterel.Models.Rename;
using Zenterel.Utils;

namespace Zenterel.Engine.RenameList;

/// <summary>Reads one file or folder from disk into a <see cref="FileMeta"/> or a new <see cref="RenameItem"/>.</summary>
public static class RenameItemSnapshotBuilder
{
    public static FileMeta CreateOriginalSnapshot(string path, FileAttributes attributes)
    {
        // The passed attributes, not a new disk read, choose DirectoryInfo or FileInfo; folders
        // get Length 0.
        FileSystemInfo info = FilesystemAttributes.IsDirectory(attributes) ? new DirectoryInfo(path) : new FileInfo(path);
        return new FileMeta(info.FullName)
        {
            Attributes = attributes,
            CreationTime = info.CreationTime,
            LastWriteTime = info.LastWriteTime,
            LastAccessTime = info.LastAccessTime,
            Length = info is FileInfo file ? file.Length : 0,
        };
    }

    public static RenameItem CreateItem(string path) => new(CreateOriginalSnapshot(path, File.GetAttributes(path)));
}

/// <summary>Resolves paths to the letter case they have on disk (case-insensitive file systems), caching folder listings.</summary>
public sealed class OnDiskCasingCache
{
    private readonly Dictionary<string, string[]> _folderToEntries = new(PathComparers.Os);

    public string Resolve(string path)
    {
        string full = Path.TrimEndingDirectorySeparator(Path.GetFullPath(path));
        if (!PathComparers.IgnoresCase)
        {
            return full;
        }

        string? parent = Path.GetDirectoryName(full);
        // A root such as C:\ has no parent and ends the recursion unchanged.
        if (parent is null)
        {
            return full;
        }

        string resolvedParent = Resolve(parent);
        if (!_folderToEntries.TryGetValue(resolvedParent, out string[]? names))
        {
            names = [.. Directory.EnumerateFileSystemEntries(resolvedParent).Select(Path.GetFileName)!];
            _folderToEntries[resolvedParent] = names;
        }

        string name = Path.GetFileName(full);
        // An exact match comes first, so when a folder holds both "a.txt" and "A.txt" the
        // asked-for one wins; an unlisted name keeps its given spelling.
        string actual = names.FirstOrDefault(n => string.Equals(n, name, StringComparison.Ordinal))
            ?? names.FirstOrDefault(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase))
            ?? name;
        return Path.Combine(resolvedParent, actual);
    }
}
