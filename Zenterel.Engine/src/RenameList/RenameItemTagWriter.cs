using Zenterel.Metadata.Audio.Tags;
using Zenterel.Metadata.Documents;
using Zenterel.Metadata.Image.Tags;
using Zenterel.Models.Rename;
using Zenterel.Models.Tags.Audio;
using Zenterel.Models.Tags.Image;

namespace Zenterel.Engine.RenameList;

/// <summary>GO's tag part: writes the image, audio and Office tags an item's preview changed, through Metadata (003).</summary>
internal static class RenameItemTagWriter
{
    public static bool HasTagChanges(RenameItem item) =>
        item.StripAllImageTagsOnCommit || item.StripAllEmbeddedTagsOnCommit
        || !item.Original.ImageTagOverlay.Equals(item.Preview.ImageTagOverlay)
        || !item.Original.AudioTagOverlay.Equals(item.Preview.AudioTagOverlay)
        || item.Original.Office is not null && item.Preview.Office is not null && item.Original.Office != item.Preview.Office;

    /// <summary>Writes to the file at <paramref name="path"/> (its new path: tags are written after the move).</summary>
    public static void Write(RenameItem item, string path)
    {
        FileMeta before = item.Original;
        FileMeta after = item.Preview;
        ImageTagOverlay image = item.StripAllImageTagsOnCommit ? new ImageTagOverlay() : after.ImageTagOverlay;
        if (!before.ImageTagOverlay.Equals(image))
        {
            ImageTagPersistence.Apply(path, before.ImageTagOverlay, image);
        }

        AudioTagOverlay audio = item.StripAllEmbeddedTagsOnCommit ? new AudioTagOverlay() : after.AudioTagOverlay;
        if (!before.AudioTagOverlay.Equals(audio))
        {
            AudioTagPersistence.Apply(path, before.AudioTagOverlay, audio);
        }

        if (before.Office is not null && after.Office is not null && before.Office != after.Office)
        {
            OfficeDocumentInfoIo.Apply(path, before.Office, after.Office);
        }
    }
}
