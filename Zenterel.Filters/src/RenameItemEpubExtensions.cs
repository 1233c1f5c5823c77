/*
 * Reads EPUB document info from the item's original path and stores it on the item, leaving
 * RenameItemMetadataEnsure to decide when the read runs.
 */
using Zenterel.Metadata.Documents;
using Zenterel.Models.Media;
using Zenterel.Models.Rename;
using Zenterel.Models.RenameList;

namespace Zenterel.Filters;

internal static class RenameItemEpubExtensions
{
    internal static void EnsureEpubLoaded(this RenameItem item)
    {
        RenameItemMetadataEnsure.EnsureSupportedThenLoaded(
            item,
            RenameListMetadataRequirement.Epub,
            MediaExtensionFamily.Epub,
            "Cannot read EPUB document Info for a directory.",
            () => item.SetEpubDocumentInfo(EpubFileReader.Read(item.Original.FullPath)));
    }
}
