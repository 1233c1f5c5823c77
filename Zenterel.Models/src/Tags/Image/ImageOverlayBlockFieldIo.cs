/*
 * Applies one field's raw string value to an ImageTagOverlay and picks the EXIF, XMP, JPEG
 * comment, PNG text or GIF comment block by kind. SetField normalizes the text once. Each
 * per-block step then validates the field name, calls EnsureEmptyBlock, and writes the value
 * through that block's field table. For every block but EXIF, a block left holding nothing is set
 * back to null. Typed EXIF and XMP fields are parsed from the raw value, and text fields take the
 * normalized text.
 */
using System.Diagnostics;
using Zenterel.Models.Rename;
using Zenterel.Utils;

namespace Zenterel.Models.Tags.Image;

public static class ImageOverlayBlockFieldIo
{
	public static void SetField(ImageTagOverlay overlay, ImageTagBlockKind kind, string field,
		string rawValue)
	{
		ArgumentNullException.ThrowIfNull(overlay);
		ArgumentException.ThrowIfNullOrWhiteSpace(field);
		ArgumentNullException.ThrowIfNull(rawValue);

		// Only the exact, case-sensitive word absent clears a field here. Any other input goes
		// through TrimmedOrNull, and its result is what text-kind fields store.
		bool isAbsent = string.Equals(rawValue, "absent", StringComparison.Ordinal);
		string? text = isAbsent ? null : rawValue.TrimmedOrNull();

		switch (kind)
		{
			case ImageTagBlockKind.Exif:
				_SetExif(overlay, field, text, rawValue);
				break;
			case ImageTagBlockKind.Xmp:
				_SetXmp(overlay, field, text, rawValue);
				break;
			case ImageTagBlockKind.JpegComment:
				_RequireCommentField(field, "JPEG Comment");
				// Runs before the with expression below, so that expression reads the block
				// prepared here.
				overlay.EnsureEmptyBlock(kind);
				overlay.JpegComment = overlay.JpegComment with { Comment = text };
				// A cleared comment removes the whole block, so this path never leaves a JPEG
				// comment block with a null Comment.
				if (overlay.JpegComment.Comment is null)
				{
					overlay.JpegComment = null;
				}

				break;
			case ImageTagBlockKind.PngText:
				_SetPng(overlay, field, text);
				break;
			case ImageTagBlockKind.GifComment:
				_RequireCommentField(field, "GIF Comment");
				overlay.EnsureEmptyBlock(kind);
				overlay.GifComment = overlay.GifComment with { Comment = text };
				if (overlay.GifComment.Comment is null)
				{
					overlay.GifComment = null;
				}

				break;
			default:
				throw new ArgumentOutOfRangeException(nameof(kind), kind, "Unknown image tag block kind.");
		}
	}

	private static void _SetExif(ImageTagOverlay overlay, string field, string? text, string rawValue)
	{
		// An unknown field throws before EnsureEmptyBlock runs, which leaves the overlay
		// untouched.
		if (!ExifTagFields.TryGet(field, out ExifTagField? spec))
		{
			throw new ArgumentException($"Unrecognized EXIF field '{field}'.", nameof(field));
		}

		overlay.EnsureEmptyBlock(ImageTagBlockKind.Exif);
		// spec.Kind comes from the same table that the With methods check, so their _RequireKind
		// call passes. Unlike the other blocks, the EXIF block is kept even when every field has
		// been cleared.
		overlay.Exif = spec.Kind switch
		{
			ExifTagFieldKind.DateTime => ExifTagFields.WithDateTime(overlay.Exif, field, RenamePropertyNames.ParseLoggedOptionalDate(rawValue)),
			ExifTagFieldKind.Integer => ExifTagFields.WithInteger(overlay.Exif, field, _ParseInteger(spec, rawValue)),
			ExifTagFieldKind.Rational => ExifTagFields.WithRational(overlay.Exif, field, _ParseRational(spec, rawValue)),
			ExifTagFieldKind.Text => ExifTagFields.WithText(overlay.Exif, field, text),
			_ => throw new UnreachableException($"Unexpected EXIF field kind '{spec.Kind}'."),
		};
	}

	private static void _SetXmp(ImageTagOverlay overlay, string field, string? text, string rawValue)
	{
		if (!XmpTagFields.TryGet(field, out XmpTagField? spec))
		{
			throw new ArgumentException($"Unrecognized XMP field '{field}'.", nameof(field));
		}

		overlay.EnsureEmptyBlock(ImageTagBlockKind.Xmp);
		overlay.Xmp = spec.Kind switch
		{
			XmpTagFieldKind.DateTaken => XmpTagFields.WithDateTaken(overlay.Xmp, field,
				RenamePropertyNames.ParseLoggedOptionalDate(rawValue)),
			XmpTagFieldKind.Rating => XmpTagFields.WithRating(overlay.Xmp, field, _ParseRating(rawValue)),
			XmpTagFieldKind.LocalizedText or XmpTagFieldKind.OrderedArray or XmpTagFieldKind.UnorderedArray =>
				XmpTagFields.WithText(overlay.Xmp, field, text),
			_ => throw new UnreachableException($"Unexpected XMP field kind '{spec.Kind}'."),
		};

		// Clearing the last set XMP field removes the block.
		if (overlay.Xmp.IsEmpty())
		{
			overlay.Xmp = null;
		}
	}

	private static void _RequireCommentField(string field, string blockLabel)
	{
		if (!string.Equals(field, "Comment", StringComparison.Ordinal))
		{
			throw new ArgumentException($"Unrecognized {blockLabel} field '{field}'.", nameof(field));
		}
	}

	private static void _SetPng(ImageTagOverlay overlay, string field, string? text)
	{
		if (!PngTextFields.TryGet(field, out PngTextField? spec))
		{
			throw new ArgumentException($"Unrecognized PNG text field '{field}'.", nameof(field));
		}

		overlay.EnsureEmptyBlock(ImageTagBlockKind.PngText);
		overlay.PngText = PngTextFields.WithText(overlay.PngText, field, text);
		if (overlay.PngText.IsEmpty())
		{
			overlay.PngText = null;
		}
	}

	private static int? _ParseInteger(ExifTagField spec, string rawValue)
	{
		// Trim('"') strips every leading and trailing double quote, so "\"400\"" becomes 400. The
		// exact literals absent and null clear the field; text-kind fields do not treat null as a
		// clear.
		string text = rawValue.Trim('"');
		if (string.Equals(rawValue, "absent", StringComparison.Ordinal) ||
			string.Equals(rawValue, "null", StringComparison.Ordinal))
		{
			return null;
		}

		// Label, limits and number style come from the field's entry in ExifTagFields.All, for
		// example 1 to 10000 for FocalLength35mm.
		return ImageTagFieldText.ParseInteger(text, spec.Label, spec.IntegerMin, spec.IntegerMax,
			spec.CameraNumberStyle);
	}

	private static ExifRational? _ParseRational(ExifTagField spec, string rawValue)
	{
		// Same quote stripping and clear literals as _ParseInteger. The field's label and number
		// style are passed along to ImageTagFieldText.ParseRational.
		string text = rawValue.Trim('"');
		if (string.Equals(rawValue, "absent", StringComparison.Ordinal) ||
			string.Equals(rawValue, "null", StringComparison.Ordinal))
		{
			return null;
		}

		return ImageTagFieldText.ParseRational(text, spec.Label, spec.CameraNumberStyle);
	}

	private static int? _ParseRating(string rawValue)
	{
		// Same quote stripping and clear literals. The rating text goes to
		// ImageTagFieldText.ParseRating with no field-specific limits passed.
		string text = rawValue.Trim('"');
		if (string.Equals(rawValue, "absent", StringComparison.Ordinal) ||
			string.Equals(rawValue, "null", StringComparison.Ordinal))
		{
			return null;
		}

		return ImageTagFieldText.ParseRating(text);
	}
}
