/*
 * Loads image properties and EXIF data together for an image item, through
 * RenameItemMetadataEnsure with the image extension family.
 */
using Zenterel.Metadata.Image;
using Zenterel.Models.Media;
using Zenterel.Models.Rename;
using Zenterel.Models.RenameList;

namespace Zenterel.Filters;

internal static class RenameItemImagePropertiesExtensions
{
    internal static void EnsureImagePropertiesLoaded(this RenameItem item)
    {
        RenameItemMetadataEnsure.EnsureSupportedThenLoaded(
            item,
            RenameListMetadataRequirement.ImageProperties,
            MediaExtensionFamily.Image,
            "Cannot read image properties for a directory.",
            () =>
        {
            // One snapshot supplies both values, so properties and EXIF always come from the same
            // read.
            ImageFileSnapshot snapshot = ImageFileReader.Read(item.Original.FullPath);
            item.SetImageProperties(snapshot.Image);
            item.SetExifData(snapshot.Exif);
        });
    }
}
