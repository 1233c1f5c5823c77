/*
 * Writes one Image Tag field, given as end-user text, into the matching slots of an overlay.
 * SetField parses the text by field kind, so a parse failure throws before the overlay changes. It
 * then passes _Apply a single value, or null to mean clear. _Apply sorts the row's slots that hold
 * a value in a writable block into main and clear-only groups, then writes through
 * ImageTagFieldSlotIo. Clearing touches only those present slots. Setting updates the present main
 * slots, or creates the main slots that ImageTagFields resolves when none hold a value; clear-only
 * slots are always cleared.
 */
#nullable enable

using Zenterel.Utils;

namespace Zenterel.Models.Tags.Image;

/// <summary>
/// Applies semantic scalar edits to block-level Image Tag overlays.
/// </summary>
public static class ImageTagSemanticMerge
{
    /// <summary>Message when a caller tries to write a non-Comment slot on GIF.</summary>
    public const string GifWriteNotSupportedMessage = "Only Comment can be written to GIF files.";

    /// <summary>Writes one field from end-user field text into compatible slots on the overlay.</summary>
    /// <param name="overlay">Image Tag overlay to mutate.</param>
    /// <param name="field">Which field to write.</param>
    /// <param name="fieldString">End-user text for that field (empty clears where applicable).</param>
    /// <exception cref="System.ArgumentNullException">
    /// <paramref name="overlay" /> or <paramref name="fieldString" /> is <see langword="null" />.
    /// </exception>
    public static void SetField(ImageTagOverlay overlay, ImageTagField field, string fieldString)
    {
        ArgumentNullException.ThrowIfNull(overlay);
        ArgumentNullException.ThrowIfNull(fieldString);

        var info = ImageTagFields.For(field);

        switch (info.Kind)
        {
            case ImageTagFieldKind.Text:
                // For text fields a null value is the unset signal that _Apply tests.
                _Apply(overlay, info, fieldString.TrimmedOrNull(), null, null);
                break;
            case ImageTagFieldKind.DateTaken:
                // The Date Taken and Rating parsers throw ArgumentException on bad text here,
                // before any slot is read or written.
                _Apply(overlay, info, null, ImageTagFieldText.ParseDateTaken(fieldString), null);
                break;
            case ImageTagFieldKind.Rating:
                _Apply(overlay, info, null, null, ImageTagFieldText.ParseRating(fieldString));
                break;
            default:
                throw new System.Diagnostics.UnreachableException(
                    $"Unexpected Image Tag field kind '{info.Kind}'.");
        }
    }

    private static void _Apply(
        ImageTagOverlay overlay,
        ImageTagFieldInfo row,
        string? text,
        DateTime? date,
        int? rating)
    {
        // Only the argument matching the field kind is considered; SetField always passes null for
        // the other two.
        var isSet = row.Kind switch
        {
            ImageTagFieldKind.Text => text is not null,
            ImageTagFieldKind.DateTaken => date is not null,
            ImageTagFieldKind.Rating => rating is not null,
            _ => throw new System.Diagnostics.UnreachableException(
                $"Unexpected Image Tag field kind '{row.Kind}'."),
        };

        List<ImageTagFieldSlot>? presentMain = null;
        List<ImageTagFieldSlot>? presentClear = null;

        foreach (var slot in row.Slots)
        {
            // Slots without a value, or whose block cannot be written, are left out of both
            // groups, so they are neither updated nor cleared.
            if (!ImageTagFieldSlotIo.IsPresent(overlay, slot, row.Kind))
            {
                continue;
            }

            if (!ImageTagFieldSlotIo.IsBlockWritable(overlay, slot))
            {
                continue;
            }

            if (slot.ClearOnly)
            {
                presentClear ??= [];
                presentClear.Add(slot);
            }
            else
            {
                presentMain ??= [];
                presentMain.Add(slot);
            }
        }

        // When clearing, null values are written to the present main and clear-only slots. With
        // createIfMissing false, no block is installed just to clear it.
        if (!isSet)
        {
            _WriteSlots(overlay, row, presentMain, text, date, rating, createIfMissing: false);
            _WriteSlots(overlay, row, presentClear, null, null, null, createIfMissing: false);
            return;
        }

        if (presentMain is { Count: > 0 })
        {
            _WriteSlots(overlay, row, presentMain, text, date, rating, createIfMissing: false);
        }
        else
        {
            // No main slot holds a value yet, so the field's main slots are resolved for this
            // overlay and the write may create them.
            var resolved = ImageTagFields.ResolveMainSlots(overlay, row);
            _WriteSlots(overlay, row, resolved, text, date, rating, createIfMissing: true);
        }

        // Clear-only slots never receive the new value; they are emptied after the main write.
        _WriteSlots(overlay, row, presentClear, null, null, null, createIfMissing: false);
    }

    private static void _WriteSlots(
        ImageTagOverlay overlay,
        ImageTagFieldInfo row,
        IReadOnlyList<ImageTagFieldSlot>? slots,
        string? text,
        DateTime? date,
        int? rating,
        bool createIfMissing)
    {
        // A null list means no slot of that group qualified.
        if (slots is null || slots.Count == 0)
        {
            return;
        }

        foreach (var slot in slots)
        {
            ImageTagFieldSlotIo.Write(overlay, slot, row.Kind, text, date, rating, createIfMissing);
        }
    }
}
