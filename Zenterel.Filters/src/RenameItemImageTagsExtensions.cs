/*
 * Loads image tag overlays for a rename item and checks whether tag editing is possible.
 * EnsureImageTagsLoaded reads the overlay from the file. When the extension maps to no kind, it
 * stores an Unknown-kind overlay instead. EnsureImageTagsSupported rejects directories and
 * unsupported extensions, loads the overlays, then fills unknown file kinds on the original and
 * preview overlays from the extension. EnsureImageTagBlockSupported adds a per-block check against
 * the preview overlay.
 */
using Zenterel.Metadata.Image.Tags;
using Zenterel.Models.Media;
using Zenterel.Models.Rename;
using Zenterel.Models.RenameList;
using Zenterel.Models.Tags.Image;

namespace Zenterel.Filters;

internal static class RenameItemImageTagsExtensions
{
    private const string _DirectoryImageTagsMessage =
        "Cannot read image tags for a directory.";

    internal static void EnsureImageTagsLoaded(this RenameItem item)
    {
        RenameItemMetadataEnsure.EnsureLoaded(
            item,
            RenameListMetadataRequirement.ImageTags,
            _DirectoryImageTagsMessage,
            () =>
            {
                // An unrecognised extension gets a placeholder overlay and no file read.
                if (ImageTagFilePolicy.FileKindFromExtension(item.Original.Extension)
                    == ImageTagFileKind.Unknown)
                {
                    item.SetImageTagOverlay(new ImageTagOverlay
                    {
                        FileKind = ImageTagFileKind.Unknown
                    });
                    return;
                }

                ImageTagOverlay overlay = ImageTagPersistence.Read(item.Original.FullPath);
                item.SetImageTagOverlay(overlay);
            });
    }

    internal static void EnsureImageTagsSupported(this RenameItem item)
    {
        System.ArgumentNullException.ThrowIfNull(item);

        if (Utils.FilesystemAttributes.IsDirectory(item.Original.Attributes))
            throw new System.InvalidOperationException(_DirectoryImageTagsMessage);

        MediaExtensionPolicy.EnsureSupported(
            MediaExtensionFamily.ImageTags,
            item.Original.Extension.TrimStart('.'));

        item.EnsureImageTagsLoaded();
        // This runs after loading so both overlays exist; an overlay whose kind is already known
        // keeps it.
        _StampFileKindFromExtensionWhenUnknown(item);
    }

    private static void _StampFileKindFromExtensionWhenUnknown(RenameItem item)
    {
        ImageTagFileKind kindFromFile =
            ImageTagFilePolicy.FileKindFromExtension(item.Original.Extension);

        if (kindFromFile == ImageTagFileKind.Unknown)
            return;

        _StampIfUnknown(item.Original.ImageTagOverlay, kindFromFile);
        _StampIfUnknown(item.Preview.ImageTagOverlay, kindFromFile);
    }

    private static void _StampIfUnknown(
        ImageTagOverlay overlay,
        ImageTagFileKind fileKind)
    {
        if (overlay.FileKind != ImageTagFileKind.Unknown)
            return;

        overlay.FileKind = fileKind;
    }

    internal static void EnsureImageTagBlockSupported(
        this RenameItem item,
        ImageTagBlockKind blockKind)
    {
        item.EnsureImageTagsSupported();

        // The block check uses the preview overlay's kind, which the call above has already
        // stamped when it was unknown.
        ImageTagOverlay overlay = item.Preview.ImageTagOverlay;

        ImageTagFilePolicy.EnsureSupported(
            overlay.FileKind,
            blockKind,
            item.Original.Extension);

        // EXIF blocks also require the overlay to pass the EXIF editability check.
        if (blockKind == ImageTagBlockKind.Exif)
            ImageOverlayTargetIo.EnsureExifEditable(overlay);
    }
}
