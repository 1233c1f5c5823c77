/*
 * Formats the XMP block of an image tag overlay for display. Format picks a formatter by the
 * field's kind: dates and ratings go through shared helpers, and the text kinds are read through
 * XmpTagFields.GetText. A missing block or value shows as an empty string.
 */
using System;
using System.Diagnostics;
using Zenterel.Models.Media;

namespace Zenterel.Models.Tags.Image;

public static class XmpTagFieldDisplay
{
	public static string Format(ImageTagOverlay overlay, string key)
	{
		ArgumentNullException.ThrowIfNull(overlay);

		if (!XmpTagFields.TryGet(key, out XmpTagField? field))
		{
			throw new ArgumentException($"Unrecognized XMP field '{key}'.", nameof(key));
		}

		// The key was validated first, so an unknown key throws even when there is no XMP block.
		if (overlay.Xmp is null)
		{
			return string.Empty;
		}

		return field.Kind switch
		{
			XmpTagFieldKind.DateTaken => DateTimeValueDisplay.FormatColumn(overlay.Xmp.DateTaken),
			XmpTagFieldKind.Rating => ImageTagFieldText.FormatRating(overlay.Xmp.Rating),
			XmpTagFieldKind.LocalizedText => XmpTagFields.GetText(overlay.Xmp, key) ?? string.Empty,
			XmpTagFieldKind.OrderedArray => XmpTagFields.GetText(overlay.Xmp, key) ?? string.Empty,
			XmpTagFieldKind.UnorderedArray => XmpTagFields.GetText(overlay.Xmp, key) ?? string.Empty,
			_ => throw new UnreachableException($"Unexpected XMP field kind '{field.Kind}'."),
		};
	}

	public static DateTime? GetDateTaken(ImageTagOverlay overlay)
	{
		ArgumentNullException.ThrowIfNull(overlay);

		return overlay.Xmp?.DateTaken;
	}
}
