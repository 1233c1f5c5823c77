using Zenterel.Metadata.Audio;
using Zenterel.Models.Media;
using Zenterel.Models.Rename;
using Zenterel.Models.RenameList;
using Zenterel.Models.Tags.Audio;

namespace Zenterel.Filters;

internal static class RenameItemAudioTagsExtensions
{
    /// <summary>The tag formats each audio/video container can carry (what TagLib# reads and writes there).</summary>
    private static readonly Dictionary<string, AudioTagBlockKind[]> s_ExtensionToBlocks = new(StringComparer.OrdinalIgnoreCase)
    {
        ["mp3"] = [AudioTagBlockKind.Id3v1, AudioTagBlockKind.Id3v2, AudioTagBlockKind.Ape],
        ["aac"] = [AudioTagBlockKind.Id3v1, AudioTagBlockKind.Id3v2, AudioTagBlockKind.Ape],
        ["flac"] = [AudioTagBlockKind.Xiph, AudioTagBlockKind.Id3v1, AudioTagBlockKind.Id3v2],
        ["ogg"] = [AudioTagBlockKind.Xiph],
        ["oga"] = [AudioTagBlockKind.Xiph],
        ["opus"] = [AudioTagBlockKind.Xiph],
        ["spx"] = [AudioTagBlockKind.Xiph],
        ["wav"] = [AudioTagBlockKind.RiffInfo, AudioTagBlockKind.Id3v2],
        ["aif"] = [AudioTagBlockKind.Id3v2],
        ["aiff"] = [AudioTagBlockKind.Id3v2],
        ["m4a"] = [AudioTagBlockKind.Apple],
        ["m4b"] = [AudioTagBlockKind.Apple],
        ["m4v"] = [AudioTagBlockKind.Apple],
        ["mp4"] = [AudioTagBlockKind.Apple],
        ["wma"] = [AudioTagBlockKind.Asf],
        ["wmv"] = [AudioTagBlockKind.Asf],
        ["asf"] = [AudioTagBlockKind.Asf],
        ["ape"] = [AudioTagBlockKind.Ape, AudioTagBlockKind.Id3v1],
        ["mpc"] = [AudioTagBlockKind.Ape, AudioTagBlockKind.Id3v1],
        ["wv"] = [AudioTagBlockKind.Ape, AudioTagBlockKind.Id3v1],
    };

    /// <summary>Reads the audio tags and media properties into both revisions, once.</summary>
    internal static void EnsureAudioTagsLoaded(this RenameItem item)
    {
        RenameItemMetadataEnsure.EnsureSupportedThenLoaded(
            item,
            RenameListMetadataRequirement.TagLib,
            MediaExtensionFamily.Audio,
            "Cannot read audio tags for a directory.",
            () =>
            {
                TagLibFileSnapshot snapshot = TagLibFileAccess.Read(item.Original.FullPath);
                item.SetEmbeddedTagOverlay(snapshot.Overlay);
                item.SetMediaProperties(snapshot.Media);
            });
    }

    /// <summary>The block a new tag goes to when the file has none: the container's first format other than ID3v1.</summary>
    internal static AudioTagBlockKind? MainAudioTagBlock(this RenameItem item) =>
        s_ExtensionToBlocks.TryGetValue(item.Original.Extension.TrimStart('.'), out AudioTagBlockKind[]? blocks)
            ? blocks.First(kind => kind != AudioTagBlockKind.Id3v1)
            : null;

    /// <summary>
    /// Loads the tags, then refuses a tag format the file cannot carry unless the file already has such a block.
    /// </summary>
    internal static void EnsureAudioTagBlockSupported(this RenameItem item, AudioTagBlockKind blockKind)
    {
        item.EnsureAudioTagsLoaded();
        if (item.Preview.AudioTagOverlay.HasBlock(blockKind))
        {
            return;
        }

        string extension = item.Original.Extension.TrimStart('.');
        if (!s_ExtensionToBlocks.TryGetValue(extension, out AudioTagBlockKind[]? blocks) || !blocks.Contains(blockKind))
        {
            throw new NotSupportedException($"{blockKind} tags cannot be written to .{extension} files.");
        }
    }
}
