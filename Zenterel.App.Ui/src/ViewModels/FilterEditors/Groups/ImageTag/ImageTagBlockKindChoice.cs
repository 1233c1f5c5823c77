/*
 * Pairs each image tag block kind with a display label and a tooltip, and lists the available
 * choices.
 */
using System.Collections.Generic;
using Zenterel.Models.Tags.Image;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.ImageTag;

/// <summary>
/// Being a record, two choices compare equal by kind, label and tip.
/// </summary>
internal sealed record ImageTagBlockKindChoice(ImageTagBlockKind Kind, string DisplayName, string Tip)
{
	/// <summary>
	/// An extra warning for EXIF removal; this list does not use it.
	/// </summary>
	public const string ExifRemovalWarning =
		"Also removes camera info, GPS, Windows tags, and photo rotation. Photos can show sideways after this.";

	/// <summary>
	/// Holds five entries, each with a different kind, and each tip names the file types it
	/// affects.
	/// </summary>
	public static IReadOnlyList<ImageTagBlockKindChoice> All { get; } =
	[
		new(
			ImageTagBlockKind.Exif,
			"EXIF (JPEG)",
			"JPEG only. Removes EXIF APP1, including camera info, GPS, Windows tags, and photo rotation."),
		new(
			ImageTagBlockKind.Xmp,
			"XMP (JPEG, PNG)",
			"JPEG and PNG. Removes the XMP packet."),
		new(
			ImageTagBlockKind.PngText,
			"PNG text",
			"PNG only. Removes tEXt / iTXt keywords (Title, Author, …)."),
		new(
			ImageTagBlockKind.JpegComment,
			"JPEG Comment",
			"JPEG only. Removes the COM marker."),
		new(
			ImageTagBlockKind.GifComment,
			"GIF Comment",
			"GIF only. Removes the comment extension."),
	];
}
