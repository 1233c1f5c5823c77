/*
 * Exposes one XMP tag field as a writable, sortable rename-list field. Its values are formatted
 * from the image tag overlay through XmpTagFieldDisplay.
 */
using System.Runtime.InteropServices;

using Zenterel.Models.Rename;
using Zenterel.Models.Tags.Image;

namespace Zenterel.Models.RenameList.Fields.Xmp;

[StructLayout(LayoutKind.Auto)]
internal sealed class XmpRenameListField : RenameListField
{
	public string FieldKey { get; }

	public XmpRenameListField(XmpTagField field, int? defaultWidth)
		: base(XmpRenameListFields.Group, XmpRenameListFields.GroupPath, field.Key, field.Label, defaultWidth,
			isWriteSupported: true, isSortable: true, RenameListMetadataRequirement.ImageTags,
			new Zenterel.Models.Filters.XmpFieldTarget(field.Key), field.Tip)
	{
		FieldKey = field.Key;
	}

	public override string Resolve(FileMeta meta)
		=> XmpTagFieldDisplay.Format(meta.ImageTagOverlay, FieldKey);

	/// <summary>
	/// For DateTaken, a missing date becomes default(DateTime), so it compares as the minimum
	/// DateTime value. Rating compares the displayed text parsed as 64-bit integers. All other keys
	/// use the base comparison.
	/// </summary>
	public override int CompareForSort(FileMeta left, FileMeta right)
		=> FieldKey switch
		{
			"DateTaken" => RenameListFieldSortCompare.DateTime(
				XmpTagFieldDisplay.GetDateTaken(left.ImageTagOverlay) ?? default,
				XmpTagFieldDisplay.GetDateTaken(right.ImageTagOverlay) ?? default
			),
			"Rating" => RenameListFieldSortCompare.ParsedInt64(Resolve(left), Resolve(right)),
			_ => base.CompareForSort(left, right),
		};
}
