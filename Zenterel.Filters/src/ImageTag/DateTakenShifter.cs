using Zenterel.Models.Filters;
using Zenterel.Models.Media;
using Zenterel.Models.Rename;
using Zenterel.Models.Tags.Image;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Zenterel.Filters.ImageTag;

/// <summary>
/// Options for shifting a Date Taken value across the writable fields for a file kind.
/// </summary>
/// <param name="Amount">The shift amount. Zero is a no-op.</param>
/// <param name="Unit">The Time Shift Unit.</param>
public sealed record DateTakenShifterOptions(int Amount, TimeShiftUnit Unit)
{
    /// <summary>Gets the shift amount. Zero is a no-op.</summary>
    [JsonPropertyName("amount")]
    public int Amount { get; init; } = Amount;

    /// <summary>Gets the Time Shift Unit as a <see cref="TimeShiftUnit"/> enum member.</summary>
    [JsonPropertyName("unit")]
    public TimeShiftUnit Unit { get; init; } = Unit;
}

/// <summary>
/// Shifts the Date Taken value across every writable Date Taken field for the item's file kind.
/// </summary>
[FilterPalette(FilterGroup.ImageTag, "Date Taken Shifter")]
public sealed record DateTakenShifterFilter(DateTakenShifterOptions Options) : BaseFilter, IFixedApplyToFilter
{
    /// <summary>Stable error message for items with no present Date Taken field to shift.</summary>
    public const string NoDateTakenMessage = "This file has no Date Taken to shift.";

    /// <inheritdoc />
    public override string Type => "DateTakenShifter";

    /// <inheritdoc />
    public DateTakenShifterFilter() : this(new DateTakenShifterOptions(0, TimeShiftUnit.Second)) { }

    /// <inheritdoc />
    public string FixedApplyToLabel => "Date Taken";

    /// <inheritdoc />
    protected internal override void ApplyCore(RenameItem item)
    {
        if (Options.Amount == 0)
            return;

        item.EnsureImageTagsSupported();

        var overlay = item.Preview.ImageTagOverlay;
        var fileKind = overlay.FileKind;

        if (fileKind == ImageTagFileKind.Unknown) return;

        var fieldInfo = ImageTagFields.For(ImageTagField.DateTaken);
        List<(ImageTagFieldSlot Slot, DateTime Next)>? writes = null;

        foreach (var slot in fieldInfo.Slots)
        {
            if (!ImageTagFieldSlotIo.IsPresent(overlay, slot, ImageTagFieldKind.DateTaken)) continue;
            if (!ImageTagFieldSlotIo.IsBlockWritable(overlay, slot)) continue;
            var existing = ImageTagFieldSlotIo.GetDateTaken(overlay, slot);
            if (existing is not { } current) continue;
            (writes ??= []).Add((slot, TimeShift.Add(current, Options.Amount, Options.Unit)));
        }

        if (writes is null || writes.Count == 0)
        {
            if (overlay.Exif is { Unreadable: true })
                throw new NotSupportedException(
                    "EXIF tags cannot be edited on this JPEG because the EXIF block could not be opened.");

            throw new NotSupportedException(NoDateTakenMessage);
        }

        foreach (var (slot, next) in writes)
            ImageTagFieldSlotIo.Write(overlay, slot, ImageTagFieldKind.DateTaken, null, next, null, createIfMissing: false);
    }
}
