/*
 * Builds a fixed list once, in the static constructor, with one PNG rename-list field for each
 * entry of PngTextFields.All, kept in that list's order.
 */
using Zenterel.Models.Tags.Image;

namespace Zenterel.Models.RenameList.Fields.Png;

/// <summary>
/// App-wide PNG metadata token rename-list fields in friendly tag order.
/// </summary>
public static class PngRenameListFields
{
	public const string Group = "Png";
	public const string GroupLabel = "PNG";
	public const string GroupPath = "Image\\PNG";
	public static IReadOnlyList<RenameListField> All { get; }

	private static int _DefaultWidth(PngTextField field)
	{
		// DateTaken gets a narrower default column of 60, and every other key gets 160.
		if (field.Key == "DateTaken")
		{
			return 60;
		}

		return 160;
	}

	static PngRenameListFields()
	{
		var built = new List<RenameListField>();
		built.AddRange(
			PngTextFields.All.Select(field => new PngRenameListField(
				field,
				defaultWidth: _DefaultWidth(field)
			))
		);

		All = [.. built];
	}
}
