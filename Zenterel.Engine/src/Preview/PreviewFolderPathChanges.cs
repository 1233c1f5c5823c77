using Zenterel.Models.Rename;

namespace Zenterel.Engine.Preview;

/// <summary>The folder items of a preview whose path changes.</summary>
internal static class PreviewFolderPathChanges
{
    internal static IReadOnlyList<RenameItem> Collect(IEnumerable<RenameItem> items) =>
        [.. items.Where(item => item.Original.IsDirectory && !item.IsPreviewPathUnchanged())];
}

/// <summary>Moves a preview folder path from under the innermost renamed ancestor to that ancestor's preview path.</summary>
internal static class InnermostAncestorRewrites
{
    internal static string Apply(
        string previewDirectoryPath,
        IReadOnlyList<RenameItem> folderRenames,
        RenameItem item,
        Func<string, string, bool> isUnder)
    {
        RenameItem? innermost = folderRenames
            .Where(folder => !ReferenceEquals(folder, item) && isUnder(previewDirectoryPath, folder.Original.FullPath))
            .MaxBy(folder => folder.Original.FullPath.Length);
        if (innermost is null)
        {
            return previewDirectoryPath;
        }

        string relative = Path.GetRelativePath(innermost.Original.FullPath, previewDirectoryPath);
        return relative == "." ? innermost.Preview.FullPath : Path.Combine(innermost.Preview.FullPath, relative);
    }
}
