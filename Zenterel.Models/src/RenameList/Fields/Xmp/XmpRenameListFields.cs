/*
 * Builds a fixed list once, at type initialization, with one XMP rename-list field per entry in
 * XmpTagFields.All, keeping that order.
 */
using Zenterel.Models.Tags.Image;

namespace Zenterel.Models.RenameList.Fields.Xmp;

/// <summary>
/// App-wide XMP metadata token rename-list fields in friendly tag order.
/// </summary>
public static class XmpRenameListFields
{
	public const string Group = "Xmp";
	public const string GroupLabel = "XMP";
	public const string GroupPath = "Image\\XMP";
	public static IReadOnlyList<RenameListField> All { get; }

	private static int _DefaultWidth(XmpTagField field)
	{
		// Width is chosen by the field's kind rather than its key: date-taken gets 60, rating gets
		// 40, and anything else gets 160.
		if (field.Kind == XmpTagFieldKind.DateTaken)
		{
			return 60;
		}

		if (field.Kind == XmpTagFieldKind.Rating)
		{
			return 40;
		}

		return 160;
	}

	static XmpRenameListFields()
	{
		var built = new List<RenameListField>();
		built.AddRange(
			XmpTagFields.All.Select(field => new XmpRenameListField(
				field,
				defaultWidth: _DefaultWidth(field)
			))
		);

		All = [.. built];
	}
}
