using Zenterel.Models.Rename;
using Zenterel.Utils;

namespace Zenterel.Engine.Preview;

/// <summary>
/// Global post-pass over a finished preview list: each folder <c>RenameItem</c> that renames an
/// ancestor directory is a before/after boundary that rebases the preview-time directory path of
/// every item located under it. Ordered shortest FullPath first, each ancestor folder rename
/// prefix-rewrites the preview path its shipped preview name just landed inside. Successive
/// rewrites stack cumulatively, and an `.Applying` (chain-cycle) ancestor leaves its descendants'
/// live paths untranslated - the sentinel blocks execution, so the same un-chained preview path
/// still names the on-disk location.
/// </summary>
internal static class RenamePreviewFolderRebaser {
    internal static void RebaseDescendants(IReadOnlyList<RenameItem> items) {
        ArgumentNullException.ThrowIfNull(items);

        var folderRenames = PreviewFolderPathChanges.Collect(items.Where(item =>
            item.Status == RenameStatus.Ready));

        if (folderRenames.Count == 0) {
            return;
        }

        items.OrderBy(item => item.Original.FullPath.Length)
            .Where(item => item.Status != RenameStatus.Applying)
            .ToList()
            .ForEach(item => _RebaseItemAgainstAncestors(item, folderRenames));
    }

    private static void _RebaseItemAgainstAncestors(
        RenameItem item,
        IReadOnlyList<RenameItem> folderRenames) {
        item.Preview.DirectoryPath = InnermostAncestorRewrites.Apply(
            item.Preview.DirectoryPath,
            folderRenames,
            item,
            (previewDirectoryPath, ancestorOriginalPath) =>
                PathRelations.IsSamePath(previewDirectoryPath, ancestorOriginalPath) ||
                PathRelations.IsDescendantOf(previewDirectoryPath, ancestorOriginalPath));
    }
}
