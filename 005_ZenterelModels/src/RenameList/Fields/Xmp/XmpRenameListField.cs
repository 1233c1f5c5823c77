using System.Runtime.InteropServices;

using Zenterel.Models.Rename;
using Zenterel.Models.Tags.Image;

namespace Zenterel.Models.RenameList.Fields.Xmp;

[StructLayout(LayoutKind.Auto)]
internal sealed class XmpRenameListField : RenameListField
{
	public string FieldKey { get; }

	public override string Resolve(FileMeta meta)
		=> XmpTagFieldDisplay.Format(meta.ImageTagOverlay, FieldKey);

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
