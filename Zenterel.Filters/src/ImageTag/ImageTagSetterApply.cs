/*
 * Writes formatted text to image tag targets that ImageOverlayTargetIo resolves on the item's
 * preview overlay. CreateFormatter compiles a field's text once. Apply then finds each slot's
 * formatter by FieldKey and runs it against the item. Targets whose block kind the file kind does
 * not support are skipped silently, and unlike the named-field apply, a run where every slot is
 * skipped never throws.
 */
using Zenterel.Filters.Formatting;
using Zenterel.Models.Rename;
using Zenterel.Models.Tags.Image;
using Zenterel.Models.Filters;
using Zenterel.Utils;

namespace Zenterel.Filters.ImageTag;

/// <summary>
/// Applies packet-style image tag slots: per-field compiled formatters keyed by slot id, then writes through <see cref="ImageOverlayTargetIo"/>.
/// </summary>
internal static class ImageTagSetterApply
{
    /// <summary>
    /// Compiles one packet field to a formatter.
    /// </summary>
    internal static Formatter CreateFormatter(ImageTagStringFieldOptions spec)
    {
        ArgumentNullException.ThrowIfNull(spec);
        // Compiles spec.Text through CompileOrLiteral. Apply expects the result to be stored under
        // the slot's FieldKey in its formatter dictionary.
        return Formatting.FormatString.FormatStringCompiler.CompileOrLiteral(spec.Text);
    }

    internal static void Apply(
        RenameItem item,
        IEnumerable<ImageTagSetterConfiguredField> fields,
        IReadOnlyDictionary<string, Formatter> fieldKeyToFormatter)
    {
        ArgumentNullException.ThrowIfNull(item);
        ArgumentNullException.ThrowIfNull(fields);
        ArgumentNullException.ThrowIfNull(fieldKeyToFormatter);

        // Enumerates the sequence only once. An empty set returns before EnsureImageTagsSupported
        // is called.
        var configured = fields as IReadOnlyList<ImageTagSetterConfiguredField> ?? [.. fields];
        if (configured.Count == 0)
        {
            return;
        }

        item.EnsureImageTagsSupported();
        var overlay = item.Preview.ImageTagOverlay;
        foreach (var spec in configured)
        {
            // The block-support check runs before OnlyIfEmpty, so an unsupported target is never
            // read, and its formatter is never looked up or run.
            var blockKind = ImageOverlayTargetIo.GetBlockKind(spec.Target);
            if (!ImageTagFilePolicy.Supports(overlay.FileKind, blockKind))
            {
                continue;
            }

            _ApplyField(item, overlay, spec, fieldKeyToFormatter);
        }
    }

    private static void _ApplyField(
        RenameItem item,
        ImageTagOverlay overlay,
        ImageTagSetterConfiguredField spec,
        IReadOnlyDictionary<string, Formatter> fieldKeyToFormatter)
    {
        // A target holding only whitespace counts as empty and is overwritten.
        if (spec.Options.OnlyIfEmpty
            && !string.IsNullOrWhiteSpace(ImageOverlayTargetIo.GetTargetString(overlay, spec.Target)))
        {
            return;
        }

        if (!fieldKeyToFormatter.TryGetValue(spec.FieldKey, out var formatter))
        {
            throw new InvalidOperationException($"Image tag setter has no formatter for field '{spec.FieldKey}'.");
        }

        // The formatter runs once per item and slot. Its output is normalized only for slots
        // flagged NormalizeDelimited, then written to the target.
        var text = formatter(item);
        if (spec.NormalizeDelimited)
        {
            text = DelimitedText.Normalize(text);
        }

        ImageOverlayTargetIo.SetTargetString(overlay, spec.Target, text);
    }
}
