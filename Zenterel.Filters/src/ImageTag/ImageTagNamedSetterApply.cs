/*
 * Writes formatted text into image tag fields named by ImageTagFieldTarget on the item's preview
 * tag overlay, one configured slot at a time. Apply counts slots that were written and slots that
 * were eligible, meaning written or refused by CanWrite. When some slots were eligible and none
 * were written, it throws for a GIF or an unreadable EXIF block. Slots skipped because OnlyIfEmpty
 * found a value are not counted as eligible, so a run where every field already holds text returns
 * quietly.
 */
using Zenterel.Filters.Formatting;
using Zenterel.Models.Rename;
using Zenterel.Models.Tags.Image;
using Zenterel.Models.Filters;
using Zenterel.Utils;

namespace Zenterel.Filters.ImageTag;

/// <summary>
/// Applies logical-name image tag setter slots.
/// </summary>
internal static class ImageTagNamedSetterApply
{
    internal static void Apply(
        RenameItem item,
        IEnumerable<ImageTagSetterConfiguredField> fields,
        IReadOnlyDictionary<string, Formatter> fieldKeyToFormatter)
    {
        ArgumentNullException.ThrowIfNull(item);
        ArgumentNullException.ThrowIfNull(fields);
        ArgumentNullException.ThrowIfNull(fieldKeyToFormatter);

        // Reuses the list when possible, otherwise copies it once. An empty set returns before
        // EnsureImageTagsSupported is called.
        var configured = fields as IReadOnlyList<ImageTagSetterConfiguredField> ?? [.. fields];
        if (configured.Count == 0)
        {
            return;
        }

        item.EnsureImageTagsSupported();
        var overlay = item.Preview.ImageTagOverlay;
        var appliedCount = 0;
        var eligibleCount = 0;
        foreach (var spec in configured)
        {
            if (_ApplySlot(item, overlay, spec, fieldKeyToFormatter, out var skippedOnlyIfEmpty))
            {
                appliedCount++;
                eligibleCount++;
            }
            else if (!skippedOnlyIfEmpty)
            {
                eligibleCount++;
            }
        }

        // Example: three slots, one skipped by OnlyIfEmpty and two refused by CanWrite, gives
        // eligible 2 and applied 0, so the checks below run. If all three were skipped by
        // OnlyIfEmpty, eligible is 0 and Apply returns.
        if (eligibleCount == 0 || appliedCount > 0)
        {
            return;
        }

        // If the file is neither a GIF nor a JPEG with an unreadable EXIF block, an all-refused
        // run still returns without error.
        if (overlay.FileKind == ImageTagFileKind.Gif)
        {
            throw new NotSupportedException("Only Comment can be written to GIF files.");
        }

        if (overlay.Exif is { Unreadable: true })
        {
            throw new NotSupportedException("EXIF tags cannot be edited on this JPEG because the EXIF block could not be opened.");
        }
    }

    private static bool _ApplySlot(
        RenameItem item,
        ImageTagOverlay overlay,
        ImageTagSetterConfiguredField spec,
        IReadOnlyDictionary<string, Formatter> fieldKeyToFormatter,
        out bool skippedOnlyIfEmpty)
    {
        skippedOnlyIfEmpty = false;
        var field = _ImageTagField(spec);
        // The OnlyIfEmpty test runs before CanWrite, so a field that already has a value counts as
        // skipped even when it could not be written. Whitespace-only text counts as empty.
        if (spec.Options.OnlyIfEmpty
            && !string.IsNullOrWhiteSpace(_CurrentProjection(item, overlay, field)))
        {
            skippedOnlyIfEmpty = true;
            return false;
        }

        if (!ImageTagFields.CanWrite(overlay, field))
        {
            return false;
        }

        // The formatter lookup happens only for slots that passed both checks, so a missing
        // formatter goes unnoticed while its slot keeps being skipped.
        if (!fieldKeyToFormatter.TryGetValue(spec.FieldKey, out var formatter))
        {
            throw new InvalidOperationException($"Image tag setter has no formatter for field '{spec.FieldKey}'.");
        }

        var text = formatter(item);
        if (spec.NormalizeDelimited)
        {
            text = DelimitedText.Normalize(text);
        }

        ImageTagFieldValues.SetField(overlay, field, text);
        return true;
    }

    private static string? _CurrentProjection(RenameItem item, ImageTagOverlay overlay, ImageTagField field)
    {
        // DateTaken alone makes sure image properties are loaded, then passes the preview's EXIF
        // DateTaken into GetField. That value is null when Exif is null.
        if (field == ImageTagField.DateTaken)
        {
            item.EnsureImagePropertiesLoaded();
            return ImageTagFieldValues.GetField(overlay, field, item.Preview.Exif?.DateTaken);
        }

        return ImageTagFieldValues.GetField(overlay, field);
    }

    private static ImageTagField _ImageTagField(ImageTagSetterConfiguredField spec)
    {
        // Only ImageTagFieldTarget slots are allowed here; any other target type throws and names
        // the slot key.
        if (spec.Target is ImageTagFieldTarget { Field: var field })
        {
            return field;
        }

        throw new InvalidOperationException($"Image tag setter slot '{spec.FieldKey}' has target '{spec.Target.GetType().Name}'.");
    }
}
