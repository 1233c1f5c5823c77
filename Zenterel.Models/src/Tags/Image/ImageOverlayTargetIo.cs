/*
 * Reads and writes one image metadata value as a string on an image tag overlay, picked by a
 * filter target. Merged tag-field targets go straight to ImageTagFieldValues. Every other target
 * is mapped by GetBlockAndField to a block kind and field key. The value is then read from the
 * overlay's XMP, EXIF, PNG text, JPEG comment or GIF comment data, or written through
 * ImageOverlayBlockFieldIo. EXIF targets are refused up front when the overlay flags its EXIF
 * block as unreadable. On write, date, rating, integer and rational fields are parsed and
 * re-formatted first, and the literal "absent" replaces any value that parses to nothing.
 */
using System;
using Zenterel.Models.Filters;

namespace Zenterel.Models.Tags.Image;

public static class ImageOverlayTargetIo
{
	public const string UnreadableExifMessage = "EXIF tags cannot be edited on this JPEG because the EXIF block could not be opened.";

	/// <summary>
	/// metadataExtractorDateTaken is only forwarded on the ImageTagFieldTarget path and is ignored
	/// for block targets. A missing block reads as an empty string, but a field key unknown to that
	/// block's catalog throws ArgumentException.
	/// </summary>
	public static string GetTargetString(ImageTagOverlay overlay, IImageOverlayFilterTarget target, DateTime? metadataExtractorDateTaken = null)
	{
		ArgumentNullException.ThrowIfNull(overlay);
		ArgumentNullException.ThrowIfNull(target);

		// This branch must come before GetBlockAndField, which throws for ImageTagFieldTarget.
		if (target is ImageTagFieldTarget imageTag)
		{
			return ImageTagFieldValues.GetField(overlay, imageTag.Field, metadataExtractorDateTaken);
		}

		// This runs before any field-key check. A read or write of any EXIF key on an unreadable
		// block therefore fails with UnreadableExifMessage rather than returning an empty value.
		_EnsureExifEditableIfNeeded(overlay, target);
		(ImageTagBlockKind kind, string field) = GetBlockAndField(target);
		return kind switch
		{
			ImageTagBlockKind.Xmp => _GetXmp(overlay, field),
			ImageTagBlockKind.Exif => _GetExif(overlay, field),
			ImageTagBlockKind.PngText => _GetPng(overlay, field),
			ImageTagBlockKind.JpegComment => overlay.JpegComment?.Comment ?? string.Empty,
			ImageTagBlockKind.GifComment => overlay.GifComment?.Comment ?? string.Empty,
			_ => throw new NotSupportedException("Unsupported image filter target '" + target.GetType().Name + "'.")
		};
	}

	/// <summary>
	/// An empty value is accepted and passed to _ToSetFieldRaw like any other text. Only null is
	/// rejected.
	/// </summary>
	public static void SetTargetString(ImageTagOverlay overlay, IImageOverlayFilterTarget target, string value)
	{
		ArgumentNullException.ThrowIfNull(overlay);
		ArgumentNullException.ThrowIfNull(target);
		ArgumentNullException.ThrowIfNull(value);

		if (target is ImageTagFieldTarget imageTag)
		{
			ImageTagFieldValues.SetField(overlay, imageTag.Field, value);
			return;
		}

		_EnsureExifEditableIfNeeded(overlay, target);
		(ImageTagBlockKind kind, string field) = GetBlockAndField(target);
		// Typed fields reach the block writer in canonical form. Text fields, and keys unknown to
		// their catalog, pass through unchanged.
		string raw = _ToSetFieldRaw(overlay, kind, field, value);
		ImageOverlayBlockFieldIo.SetField(overlay, kind, field, raw);
	}

	/// <summary>
	/// Passes when the overlay has no EXIF block at all. It throws only when a block exists and is
	/// flagged Unreadable.
	/// </summary>
	public static void EnsureExifEditable(ImageTagOverlay overlay)
	{
		ArgumentNullException.ThrowIfNull(overlay);
		if (overlay.Exif is { Unreadable: true })
		{
			throw new NotSupportedException(UnreadableExifMessage);
		}
	}

	/// <summary>
	/// Comment targets carry no key of their own, so they always map to the fixed key "Comment".
	/// </summary>
	public static (ImageTagBlockKind Kind, string Field) GetBlockAndField(IImageOverlayFilterTarget target)
	{
		ArgumentNullException.ThrowIfNull(target);
		return target switch
		{
			ImageTagFieldTarget => throw new NotSupportedException("Unsupported image filter target 'ImageTagFieldTarget'."),
			XmpFieldTarget xmp => (ImageTagBlockKind.Xmp, xmp.Field),
			ExifFieldTarget exif => (ImageTagBlockKind.Exif, exif.Field),
			PngTextFieldTarget png => (ImageTagBlockKind.PngText, png.Field),
			JpegCommentTarget => (ImageTagBlockKind.JpegComment, "Comment"),
			GifCommentTarget => (ImageTagBlockKind.GifComment, "Comment"),
			_ => throw new NotSupportedException("Unsupported image filter target '" + target.GetType().Name + "'.")
		};
	}

	/// <summary>
	/// Shares GetBlockAndField's exceptions, including the one for ImageTagFieldTarget.
	/// </summary>
	public static ImageTagBlockKind GetBlockKind(IImageOverlayFilterTarget target)
	{
		return GetBlockAndField(target).Kind;
	}

	private static void _EnsureExifEditableIfNeeded(ImageTagOverlay overlay, IImageOverlayFilterTarget target)
	{
		if (target is ExifFieldTarget)
		{
			EnsureExifEditable(overlay);
		}
	}

	private static string _GetXmp(ImageTagOverlay overlay, string field)
	{
		// The key is checked even when the overlay has no XMP block, so a bad key throws whether
		// or not data exists.
		if (!XmpTagFields.TryGet(field, out XmpTagField? catalogRow))
		{
			throw new ArgumentException("Unrecognized XMP field '" + field + "'.", nameof(field));
		}

		return overlay.Xmp is null ? string.Empty : XmpTagFields.FormatFilterString(overlay.Xmp, catalogRow);
	}

	private static string _GetExif(ImageTagOverlay overlay, string field)
	{
		if (!ExifTagFields.TryGet(field, out ExifTagField? catalogRow))
		{
			throw new ArgumentException("Unrecognized EXIF field '" + field + "'.", nameof(field));
		}

		return overlay.Exif is null ? string.Empty : ExifTagFields.FormatFilterString(overlay.Exif, catalogRow);
	}

	private static string _GetPng(ImageTagOverlay overlay, string field)
	{
		if (!PngTextFields.TryGet(field, out _))
		{
			throw new ArgumentException("Unrecognized PNG text field '" + field + "'.", nameof(field));
		}

		// A missing PNG text block and a missing entry both read as an empty string.
		return overlay.PngText is null ? string.Empty : PngTextFields.GetText(overlay.PngText, field) ?? string.Empty;
	}

	/// <summary>
	/// Rating example: "3" parses to 3 and is returned as "3" in invariant culture. When
	/// ParseRating returns no value, the result is "absent". An XMP or EXIF key not found in its
	/// catalog skips the typed branches and falls through to the raw value.
	/// </summary>
	private static string _ToSetFieldRaw(ImageTagOverlay overlay, ImageTagBlockKind kind, string field, string value)
	{
		if (kind == ImageTagBlockKind.Xmp && XmpTagFields.TryGet(field, out XmpTagField? xmp))
		{
			if (xmp.Kind == XmpTagFieldKind.DateTaken)
			{
				return _DateTimeRaw(value, "Date Taken");
			}

			if (xmp.Kind == XmpTagFieldKind.Rating)
			{
				int? rating = ImageTagFieldText.ParseRating(value);
				return rating.HasValue ? rating.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : "absent";
			}
		}

		if (kind == ImageTagBlockKind.Exif && ExifTagFields.TryGet(field, out ExifTagField? exif))
		{
			if (exif.Kind == ExifTagFieldKind.DateTime)
			{
				return _DateTimeRaw(value, exif.Label);
			}

			if (exif.Kind == ExifTagFieldKind.Integer)
			{
				int? number = ImageTagFieldText.ParseInteger(value, exif.Label, exif.IntegerMin, exif.IntegerMax, exif.CameraNumberStyle);
				return number.HasValue ? number.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : "absent";
			}

			if (exif.Kind == ExifTagFieldKind.Rational)
			{
				ExifRational? rational = ImageTagFieldText.ParseRational(value, exif.Label, exif.CameraNumberStyle);
				return rational.HasValue
					? ImageTagFieldText.FormatRational(rational.Value)
					: "absent";
			}
		}

		// Matched by ordinal equality against the same "DateTaken" key that the field catalog uses
		// for PNG text.
		if (kind == ImageTagBlockKind.PngText && field == "DateTaken")
		{
			return _PngDateTakenRaw(overlay, value);
		}

		return value;
	}

	/// <summary>
	/// The value is parsed first, so unparseable input gives "absent" even if it equals the stored
	/// text. If the trimmed input equals the trimmed stored value, the stored string is kept
	/// exactly instead of being rewritten by FormatDateTaken.
	/// </summary>
	private static string _PngDateTakenRaw(ImageTagOverlay overlay, string value)
	{
		DateTime? parsed = ImageTagFieldText.ParseDateTaken(value, "Date Taken");
		if (!parsed.HasValue)
		{
			return "absent";
		}

		string? existing = overlay.PngText?.DateTaken;
		if (existing is not null && string.Equals(value.Trim(), existing.Trim(), StringComparison.Ordinal))
		{
			return existing;
		}

		return ImageTagFieldText.FormatDateTaken(parsed);
	}

	/// <summary>
	/// Shared by XMP date-taken fields and EXIF date-time fields. The label is handed to the parser
	/// unchanged.
	/// </summary>
	private static string _DateTimeRaw(string value, string fieldLabel = "Date Taken")
	{
		DateTime? parsed = ImageTagFieldText.ParseDateTaken(value, fieldLabel);
		return parsed.HasValue ? ImageTagFieldText.FormatDateTaken(parsed) : "absent";
	}
}
