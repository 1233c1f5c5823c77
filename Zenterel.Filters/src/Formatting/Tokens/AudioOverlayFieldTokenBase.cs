/*
 * Base for bare tokens that read one audio tag field, checking the item against the token's audio
 * tag block kind before the subclass reads the value.
 */
using Zenterel.Models.Rename;
using Zenterel.Models.Tags.Audio;

namespace Zenterel.Filters.Formatting.Tokens;

internal abstract class AudioOverlayFieldTokenBase : CatalogLabeledMappedTokenBase
{
    private readonly AudioTagBlockKind _blockKind;

    protected AudioOverlayFieldTokenBase(
        IReadOnlyList<string> names,
        string catalogLabel,
        string catalogTip,
        string renameListGroupId,
        string renameListPropertyKey,
        AudioTagBlockKind blockKind)
        : base(names, catalogLabel, catalogTip, renameListGroupId, renameListPropertyKey)
    {
        _blockKind = blockKind;
    }

    /// <summary>
    /// Same value as the rename-list property key given to the base constructor.
    /// </summary>
    internal string FieldKey => RenameListPropertyKey;

    protected sealed override string Format(RenameItem item)
    {
        // ReadField runs only after this call returns, on every formatting call, using the block
        // kind fixed at construction.
        item.EnsureAudioTagBlockSupported(_blockKind);
        return ReadField(item);
    }

    protected abstract string ReadField(RenameItem item);
}
