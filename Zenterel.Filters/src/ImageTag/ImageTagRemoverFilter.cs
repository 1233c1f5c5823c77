/*
 * Removes image tag blocks from the item's preview overlay, either all of them or a listed set of
 * block kinds. With All set, it clears every block and also flags the item so all tags are
 * stripped on commit. Otherwise it clears only the listed kinds that the file kind supports,
 * skipping the rest without error.
 */
using System.Text.Json.Serialization;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;
using Zenterel.Models.Tags.Image;

namespace Zenterel.Filters.ImageTag;

public sealed record ImageTagRemoverOptions(
    [property: JsonPropertyName("all")] bool All = false,
    [property: JsonPropertyName("blocks")] IReadOnlyList<ImageTagBlockKind>? Blocks = null);

[FilterPalette(FilterGroup.ImageTag, "Image Tag Remover")]
public sealed record ImageTagRemoverFilter(ImageTagRemoverOptions Options) : BaseFilter, IFixedApplyToFilter
{
    /// <summary>
    /// The filter's default is All: true, whereas the options record on its own defaults All to
    /// false.
    /// </summary>
    public ImageTagRemoverFilter()
        : this(new ImageTagRemoverOptions(All: true))
    {
    }

    public override string Type => "ImageTagRemover";

    public string FixedApplyToLabel => "Image tags";

    protected internal override void ApplyCore(RenameItem item)
    {
        item.EnsureImageTagsSupported();
        if (Options.All)
        {
            item.Preview.ImageTagOverlay.ClearAllBlocks();
            item.StripAllImageTagsOnCommit = true;
            return;
        }

        var overlay = item.Preview.ImageTagOverlay;
        // A null Blocks list clears nothing. On this path StripAllImageTagsOnCommit is never set.
        foreach (var kind in Options.Blocks ?? [])
        {
            if (ImageTagFilePolicy.Supports(overlay.FileKind, kind))
            {
                overlay.ClearBlock(kind);
            }
        }
    }
}
