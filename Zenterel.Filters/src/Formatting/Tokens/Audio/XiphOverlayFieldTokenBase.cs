using System;
using System.Collections.Generic;
using Zenterel.Models.Tags.Audio;
using Zenterel.Models.Tags.Audio.Xiph;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

/// <summary>
/// Read-only base for tokens that surface a single Xiph field mirrored from
/// the selected overlay block through <see cref="AudioOverlayBlockFieldIo.GetXiphFieldString"/>.
/// </summary>
internal abstract class XiphOverlayFieldTokenBase : AudioOverlayFieldTokenBase
{
    /// <summary>
    /// Construction throws InvalidOperationException when XiphKeyLabels has no tip for the key, so
    /// each new key needs a tip entry first.
    /// </summary>
    protected XiphOverlayFieldTokenBase(IReadOnlyList<string> names, string key)
        : base(names, XiphKeyLabels.For(key), XiphKeyLabels.Tip(key) ?? throw new InvalidOperationException($"Missing Xiph tip '{key}'."), "Xiph", key, AudioTagBlockKind.Xiph)
    {
    }

    /// <summary>
    /// The key is looked up in the item's preview overlay; whatever GetXiphFieldString returns,
    /// possibly null, passes straight through.
    /// </summary>
    protected override string? ReadField(RenameItem item) => AudioOverlayBlockFieldIo.GetXiphFieldString(item.Preview.AudioTagOverlay, FieldKey);
}
