/*
 * Loads Office core properties into a rename item on first demand; directories and extensions
 * outside the Office family are refused before the single remembered read.
 */
using Zenterel.Metadata.Documents;
using Zenterel.Models.Media;
using Zenterel.Models.Rename;
using Zenterel.Models.RenameList;

namespace Zenterel.Filters;

internal static class RenameItemOfficeExtensions
{
    /// <summary>Reads the Office core properties into both revisions, once.</summary>
    internal static void EnsureOfficeLoaded(this RenameItem item)
    {
        // A failed read is stored and rethrown on later calls rather than retried.
        RenameItemMetadataEnsure.EnsureSupportedThenLoaded(
            item,
            RenameListMetadataRequirement.Office,
            MediaExtensionFamily.Office,
            "Cannot read Office document info for a directory.",
            () => item.SetOfficeDocumentInfo(OfficeDocumentInfoIo.Read(item.Original.FullPath)));
    }
}
