/*
 * Exposes one PNG text field as a writable, sortable rename-list field. It reads from the file's
 * image tag overlay and formats values through PngTagFieldDisplay. Sorting uses the base
 * comparison for every key except DateTaken, which compares the dates themselves when they can be
 * read.
 */
using System.Runtime.InteropServices;

using Zenterel.Models.Rename;
using Zenterel.Models.Tags.Image;

namespace Zenterel.Models.RenameList.Fields.Png;

[StructLayout(LayoutKind.Auto)]
internal sealed class PngRenameListField : RenameListField
{
	public string FieldKey { get; }

	public PngRenameListField(PngTextField field, int? defaultWidth)
		: base(PngRenameListFields.Group, PngRenameListFields.GroupPath, field.Key, field.Label, defaultWidth,
			isWriteSupported: true, isSortable: true, RenameListMetadataRequirement.ImageTags,
			new Zenterel.Models.Filters.PngTextFieldTarget(field.Key), field.Tip)
	{
		FieldKey = field.Key;
	}

	public override string Resolve(FileMeta meta)
		=> PngTagFieldDisplay.Format(meta.ImageTagOverlay, FieldKey);

	public override int CompareForSort(FileMeta left, FileMeta right)
	{
		if (FieldKey != "DateTaken")
		{
			return base.CompareForSort(left, right);
		}

		// Either lookup can return null when the overlay holds no readable date.
		var dateLeft = PngTagFieldDisplay.TryGetDateTaken(left.ImageTagOverlay);
		var dateRight = PngTagFieldDisplay.TryGetDateTaken(right.ImageTagOverlay);
		// A date comparison is used only when both files have a date. If either one lacks a date,
		// the pair falls through to the base comparison.
		if (dateLeft is not null && dateRight is not null)
		{
			return RenameListFieldSortCompare.DateTime(
				dateLeft.Value,
				dateRight.Value
			);
		}

		return base.CompareForSort(left, right);
	}
}
