/*
 * Turns the PNG text of an image tag overlay into display values. A missing block or value becomes
 * blank rather than an error.
 */
using System;

namespace Zenterel.Models.Tags.Image;

public static class PngTagFieldDisplay
{
	public static string Format(ImageTagOverlay overlay, string key)
	{
		ArgumentNullException.ThrowIfNull(overlay);

		// The key is checked before the block, so an unknown key throws even when the overlay has
		// no PNG text.
		if (!PngTextFields.TryGet(key, out _))
		{
			throw new System.ArgumentException($"Unrecognized PNG text field '{key}'.", nameof(key));
		}

		return overlay.PngText is not null
			? PngTextFields.GetText(overlay.PngText, key) ?? string.Empty
			: string.Empty;
	}

	public static DateTime? TryGetDateTaken(ImageTagOverlay overlay)
	{
		ArgumentNullException.ThrowIfNull(overlay);

		string? text = overlay.PngText?.DateTaken;

		if (string.IsNullOrWhiteSpace(text))
		{
			return null;
		}

		// Text that fails to parse yields null instead of an exception, so a bad stored date reads
		// as no date.
		try
		{
			return ImageTagFieldText.ParseDateTaken(text, "Date Taken");
		}
		catch (ArgumentException)
		{
			return null;
		}
	}
}
