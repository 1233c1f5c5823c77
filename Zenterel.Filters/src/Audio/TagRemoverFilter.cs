using System.Text.Json.Serialization;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;
using Zenterel.Models.Tags.Audio;

namespace Zenterel.Filters.Audio;

public sealed record TagRemoverOptions(
    [property: JsonPropertyName("removeAllTags")] bool RemoveAllTags,
    [property: JsonPropertyName("blocks")] IReadOnlyList<AudioTagBlockKind>? Blocks);

/// <summary>
/// Removes audio tag blocks from the preview: all of them (the commit then strips every embedded tag) or the chosen
/// kinds.
/// </summary>
[FilterPalette(FilterGroup.Audio, "Tag Remover")]
public sealed record TagRemoverFilter(TagRemoverOptions Options) : BaseFilter, IFixedApplyToFilter
{
    public TagRemoverFilter()
        : this(new TagRemoverOptions(RemoveAllTags: true, Blocks: null))
    {
    }

    public override string Type => "TagRemover";

    public string FixedApplyToLabel => "Audio tags";

    protected internal override void ApplyCore(RenameItem item)
    {
        // Loaded first so the original overlay holds what the commit has to remove.
        item.EnsureAudioTagsLoaded();
        AudioTagOverlay overlay = item.Preview.AudioTagOverlay;
        IEnumerable<AudioTagBlockKind> kinds = Options.RemoveAllTags ? [.. overlay.PresentBlockKinds] : Options.Blocks ?? [];
        foreach (AudioTagBlockKind kind in kinds)
        {
            overlay.RemoveBlock(kind);
        }

        if (Options.RemoveAllTags)
        {
            item.StripAllEmbeddedTagsOnCommit = true;
        }
    }
}
