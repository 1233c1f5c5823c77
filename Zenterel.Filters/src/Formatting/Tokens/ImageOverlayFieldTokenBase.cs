/*
 * Base for bare tokens that expose an overlay image field. Unlike the audio base, the field key is
 * its own constructor argument, separate from the rename-list property key, and Format is left to
 * subclasses.
 */
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Formatting.Tokens;

/// <summary>Bare-token base for overlay image fields exposed through the rename list.</summary>
internal abstract class ImageOverlayFieldTokenBase : CatalogLabeledMappedTokenBase
{
    protected ImageOverlayFieldTokenBase(
        IReadOnlyList<string> names,
        string fieldKey,
        string catalogLabel,
        string catalogTip,
        string renameListGroupId,
        string renameListPropertyKey)
        : base(names, catalogLabel, catalogTip, renameListGroupId, renameListPropertyKey)
    {
        FieldKey = fieldKey;
    }

    internal string FieldKey { get; }
}
