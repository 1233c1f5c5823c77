/*
 * Reads and writes one field slot against the block that the slot names on an ImageTagOverlay.
 * Calls dispatch first on the field kind (text, date or rating) and then on the block kind. Reads
 * pass through _BlockReadable before any block is touched, and the read helpers' null-forgiving
 * accesses depend on that gate. Writes pass through IsBlockWritable and then through per-block
 * mutate helpers, which create a block on demand and assign the returned block back to the overlay
 * property. The overlay's block properties are the only state these methods share.
 */
using System.Diagnostics;
using Zenterel.Utils;

namespace Zenterel.Models.Tags.Image;

/// <summary>
/// Reads and writes a single Image Tag field slot against the specific in-memory block the slot
/// names. Unlike <see cref="ImageTagFields"/>, the target block is chosen by the slot itself, so
/// the same logical field (e.g. Description) can be written into either XMP or EXIF
/// independently. A block that <see cref="IsBlockWritable"/> reports as false is silently skipped
/// at write time; a block that is missing or Unreadable yields no value at read time.
/// </summary>
public static partial class ImageTagFieldSlotIo
{
	/// <summary>
	/// JPEG and GIF comment slots accept only this key, compared ordinally, so "comment" or any
	/// other key throws ArgumentException on both read and write.
	/// </summary>
	private const string _CommentSlotKey = "Comment";

	/// <summary>True when the slot's block can be written for the file kind of <paramref name="overlay"/>.</summary>
	public static bool IsBlockWritable(ImageTagOverlay overlay, ImageTagFieldSlot slot)
	{
		ArgumentNullException.ThrowIfNull(overlay);
		ArgumentNullException.ThrowIfNull(slot);

		// Writability depends on the overlay's file kind, not on whether the block exists: a
		// PngText slot on a JPEG overlay is never writable, even if a PngText block is present.
		// Unknown block kinds yield false, so Write ignores them.
		return slot.Block switch
		{
			ImageTagBlockKind.Xmp => ImageTagFields.XmpIsWritable(overlay),
			ImageTagBlockKind.Exif => ImageTagFields.ExifIsWritable(overlay),
			ImageTagBlockKind.PngText => overlay.FileKind == ImageTagFileKind.Png,
			ImageTagBlockKind.JpegComment => overlay.FileKind == ImageTagFileKind.Jpeg,
			ImageTagBlockKind.GifComment => overlay.FileKind == ImageTagFileKind.Gif,
			_ => false,
		};
	}

	/// <summary>
	/// Returns true when <paramref name="slot"/> currently carries a value of
	/// <paramref name="kind"/>: non-blank text, a present date, or a positive rating.
	/// Returns false when the slot's block is missing or unreadable.
	/// </summary>
	public static bool IsPresent(ImageTagOverlay overlay, ImageTagFieldSlot slot, ImageTagFieldKind kind)
	{
		ArgumentNullException.ThrowIfNull(overlay);
		ArgumentNullException.ThrowIfNull(slot);

		// The gate must run before the kind switch because _ReadText, _ReadDate and _ReadRating
		// dereference the block with the null-forgiving operator.
		if (!_BlockReadable(overlay, slot.Block))
		{
			return false;
		}

		switch (kind)
		{
			case ImageTagFieldKind.Text:
				// Text that is null or that TrimmedOrNull reduces to null counts as absent,
				// matching what GetText returns.
				return _ReadText(overlay, slot).TrimmedOrNull() is not null;
			case ImageTagFieldKind.DateTaken:
				return _IsDatePresent(overlay, slot);
			case ImageTagFieldKind.Rating:
				// The pattern is false for null, so a missing rating, 0, or a negative value all
				// count as absent.
				return _ReadRating(overlay, slot) is > 0;
			default:
				throw new UnreachableException($"Unexpected Image Tag field kind '{kind}'.");
		}
	}

	/// <summary>Reads a Date Taken slot, parsing PNG text strictly.</summary>
	public static DateTime? GetDateTaken(ImageTagOverlay overlay, ImageTagFieldSlot slot)
	{
		ArgumentNullException.ThrowIfNull(overlay);
		ArgumentNullException.ThrowIfNull(slot);

		// GetDateTaken always passes parsePngStrict true, so a PNG slot's text is parsed through
		// ImageTagFieldText.ParseDateTaken under the slot's own key.
		return _BlockReadable(overlay, slot.Block) ? _ReadDate(overlay, slot, parsePngStrict: true) : null;
	}

	/// <summary>Reads a text slot and normalizes blank values to null.</summary>
	public static string? GetText(ImageTagOverlay overlay, ImageTagFieldSlot slot)
	{
		ArgumentNullException.ThrowIfNull(overlay);
		ArgumentNullException.ThrowIfNull(slot);

		return _BlockReadable(overlay, slot.Block) ? _ReadText(overlay, slot).TrimmedOrNull() : null;
	}

	/// <summary>Reads a rating slot with zero normalized to missing.</summary>
	public static int? GetRating(ImageTagOverlay overlay, ImageTagFieldSlot slot)
	{
		ArgumentNullException.ThrowIfNull(overlay);
		ArgumentNullException.ThrowIfNull(slot);

		if (!_BlockReadable(overlay, slot.Block))
		{
			return null;
		}

		var rating = _ReadRating(overlay, slot);
		// Example: an EXIF rating of 0 returns null, and a rating of 3 returns 3.
		return rating is > 0 ? rating : null;
	}

	/// <summary>
	/// Writes one slot. A missing value clears the field; a block is only created when
	/// <paramref name="createIfMissing"/> is set and a value is given. Slots whose block is not
	/// writable are skipped.
	/// </summary>
	public static void Write(ImageTagOverlay overlay, ImageTagFieldSlot slot, ImageTagFieldKind kind, string? text, DateTime? date, int? rating, bool createIfMissing)
	{
		ArgumentNullException.ThrowIfNull(overlay);
		ArgumentNullException.ThrowIfNull(slot);

		// The writability check runs before the kind switch, so a non-writable slot returns
		// silently even for an unexpected kind.
		if (!IsBlockWritable(overlay, slot))
		{
			return;
		}

		switch (kind)
		{
			case ImageTagFieldKind.Text:
				_WriteText(overlay, slot, text, createIfMissing);
				break;
			case ImageTagFieldKind.DateTaken:
				_WriteDate(overlay, slot, date, createIfMissing);
				break;
			case ImageTagFieldKind.Rating:
				_WriteRating(overlay, slot, rating, createIfMissing);
				break;
			default:
				throw new UnreachableException($"Unexpected Image Tag field kind '{kind}'.");
		}
	}

	/// <summary>
	/// EXIF counts as readable only when it is present and not flagged Unreadable. Every other
	/// block counts as readable whenever it is present. Writes do not consult this check.
	/// </summary>
	private static bool _BlockReadable(ImageTagOverlay overlay, ImageTagBlockKind block)
	{
		return block switch
		{
			ImageTagBlockKind.Xmp => overlay.Xmp is not null,
			ImageTagBlockKind.Exif => overlay.Exif is { Unreadable: false },
			ImageTagBlockKind.PngText => overlay.PngText is not null,
			ImageTagBlockKind.JpegComment => overlay.JpegComment is not null,
			ImageTagBlockKind.GifComment => overlay.GifComment is not null,
			_ => false,
		};
	}

	/// <summary>
	/// Callers must have passed _BlockReadable for slot.Block first. Comment blocks hold a single
	/// string, so only the Comment key maps to them.
	/// </summary>
	private static string? _ReadText(ImageTagOverlay overlay, ImageTagFieldSlot slot)
	{
		switch (slot.Block)
		{
			case ImageTagBlockKind.Xmp:
				return XmpTagFields.GetText(overlay.Xmp!, slot.Key);
			case ImageTagBlockKind.Exif:
				return ExifTagFields.GetText(overlay.Exif!, slot.Key);
			case ImageTagBlockKind.PngText:
				return PngTextFields.GetText(overlay.PngText!, slot.Key);
			case ImageTagBlockKind.JpegComment:
				if (!string.Equals(slot.Key, _CommentSlotKey, StringComparison.Ordinal))
				{
					throw new ArgumentException($"Unrecognized JPEG Comment field '{slot.Key}'.", nameof(slot));
				}
				return overlay.JpegComment!.Comment;
			case ImageTagBlockKind.GifComment:
				if (!string.Equals(slot.Key, _CommentSlotKey, StringComparison.Ordinal))
				{
					throw new ArgumentException($"Unrecognized GIF Comment field '{slot.Key}'.", nameof(slot));
				}
				return overlay.GifComment!.Comment;
			default:
				throw new UnreachableException($"Unexpected image tag block kind '{slot.Block}'.");
		}
	}

	private static DateTime? _ReadDate(ImageTagOverlay overlay, ImageTagFieldSlot slot, bool parsePngStrict)
	{
		switch (slot.Block)
		{
			case ImageTagBlockKind.Xmp:
				return XmpTagFields.GetDateTaken(overlay.Xmp!, slot.Key);
			case ImageTagBlockKind.Exif:
				return ExifTagFields.GetDateTime(overlay.Exif!, slot.Key);
			case ImageTagBlockKind.PngText:
				// The strict path reads the PNG text under slot.Key and substitutes an empty
				// string when the key is missing. The lenient path ignores slot.Key and reads
				// through PngTagFieldDisplay.TryGetDateTaken on the whole overlay.
				return parsePngStrict
					? ImageTagFieldText.ParseDateTaken(PngTextFields.GetText(overlay.PngText!, slot.Key) ?? string.Empty, "Date Taken")
					: PngTagFieldDisplay.TryGetDateTaken(overlay);
			default:
				// Comment blocks cannot hold dates, so a Date Taken slot naming one throws instead
				// of returning null.
				throw new ArgumentException($"Date Taken slot cannot use block '{slot.Block}'.", nameof(slot));
		}
	}

	private static int? _ReadRating(ImageTagOverlay overlay, ImageTagFieldSlot slot)
	{
		switch (slot.Block)
		{
			case ImageTagBlockKind.Xmp:
				return XmpTagFields.GetRating(overlay.Xmp!, slot.Key);
			case ImageTagBlockKind.Exif:
				// EXIF ratings are read as a plain integer stored under the slot's key.
				return ExifTagFields.GetInteger(overlay.Exif!, slot.Key);
			default:
				throw new ArgumentException($"Rating slot cannot use block '{slot.Block}'.", nameof(slot));
		}
	}

	private static void _WriteText(ImageTagOverlay overlay, ImageTagFieldSlot slot, string? text, bool createIfMissing)
	{
		// Only null means clear. An empty string counts as a value, so it is passed to the block's
		// update and can create a block when createIfMissing is set.
		bool hasValue = text is not null;

		switch (slot.Block)
		{
			case ImageTagBlockKind.Xmp:
				_MutateXmp(overlay, hasValue, createIfMissing, current => XmpTagFields.WithText(current, slot.Key, text));
				break;
			case ImageTagBlockKind.Exif:
				_MutateExif(overlay, hasValue, createIfMissing, current => ExifTagFields.WithText(current, slot.Key, text));
				break;
			case ImageTagBlockKind.PngText:
				_MutatePng(overlay, hasValue, createIfMissing, current => PngTextFields.WithText(current, slot.Key, text));
				break;
			case ImageTagBlockKind.JpegComment:
				_RequireCommentKey(slot.Key, "JPEG Comment");
				_MutateJpegComment(overlay, hasValue, createIfMissing, text);
				break;
			case ImageTagBlockKind.GifComment:
				_RequireCommentKey(slot.Key, "GIF Comment");
				_MutateGifComment(overlay, hasValue, createIfMissing, text);
				break;
			default:
				throw new UnreachableException($"Unexpected image tag block kind '{slot.Block}'.");
		}
	}

	private static void _WriteDate(ImageTagOverlay overlay, ImageTagFieldSlot slot, DateTime? date, bool createIfMissing)
	{
		bool hasValue = date.HasValue;

		switch (slot.Block)
		{
			case ImageTagBlockKind.Xmp:
				_MutateXmp(overlay, hasValue, createIfMissing, current => XmpTagFields.WithDateTaken(current, slot.Key, date));
				break;
			case ImageTagBlockKind.Exif:
				_MutateExif(overlay, hasValue, createIfMissing, current => ExifTagFields.WithDateTime(current, slot.Key, date));
				break;
			case ImageTagBlockKind.PngText:
				// The date is formatted before the lambda runs, so the PNG block stores text. A
				// null date passes null, which clears the key.
				string? pngText = date is null ? null : ImageTagFieldText.FormatDateTaken(date);
				_MutatePng(overlay, hasValue, createIfMissing, current => PngTextFields.WithText(current, slot.Key, pngText));
				break;
			default:
				throw new ArgumentException($"Date Taken slot cannot use block '{slot.Block}'.", nameof(slot));
		}
	}

	private static void _WriteRating(ImageTagOverlay overlay, ImageTagFieldSlot slot, int? rating, bool createIfMissing)
	{
		bool hasValue = rating is not null;

		switch (slot.Block)
		{
			case ImageTagBlockKind.Xmp:
				_MutateXmp(overlay, hasValue, createIfMissing, current => XmpTagFields.WithRating(current, slot.Key, rating));
				break;
			case ImageTagBlockKind.Exif:
				_MutateExif(overlay, hasValue, createIfMissing, current => ExifTagFields.WithInteger(current, slot.Key, rating));
				break;
			default:
				throw new ArgumentException($"Rating slot cannot use block '{slot.Block}'.", nameof(slot));
		}
	}

	/// <summary>
	/// Clearing a field on a missing block does nothing. A missing block is created only when
	/// createIfMissing is set and a value is given. After the mutation, an empty block is set to
	/// null, so clearing the last XMP field removes the block.
	/// </summary>
	private static void _MutateXmp(ImageTagOverlay overlay, bool hasValue, bool createIfMissing, Func<XmpTagBlock, XmpTagBlock> mutate)
	{
		if (!hasValue && overlay.Xmp is null)
		{
			return;
		}

		if (overlay.Xmp is null)
		{
			if (!createIfMissing || !hasValue)
			{
				return;
			}
			// The null-forgiving access below relies on EnsureEmptyBlock leaving overlay.Xmp
			// non-null.
			overlay.EnsureEmptyBlock(ImageTagBlockKind.Xmp);
		}

		overlay.Xmp = mutate(overlay.Xmp!);
		if (overlay.Xmp.IsEmpty())
		{
			overlay.Xmp = null;
		}
	}

	/// <summary>
	/// Unlike the XMP and PNG helpers, an existing EXIF block is mutated whether or not a value is
	/// given, even when it is flagged Unreadable. An EXIF block that ends up empty is kept rather
	/// than set to null.
	/// </summary>
	private static void _MutateExif(ImageTagOverlay overlay, bool hasValue, bool createIfMissing, Func<ExifTagBlock, ExifTagBlock> mutate)
	{
		if (overlay.Exif is not null)
		{
			overlay.Exif = mutate(overlay.Exif);
			return;
		}

		if (!createIfMissing || !hasValue)
		{
			return;
		}

		// The null-forgiving access below relies on EnsureEmptyBlock leaving overlay.Exif
		// non-null.
		overlay.EnsureEmptyBlock(ImageTagBlockKind.Exif);
		overlay.Exif = mutate(overlay.Exif!);
	}

	/// <summary>
	/// Follows the same order as _MutateXmp: skip a clear on a missing block, create only for a
	/// value with createIfMissing, then drop the block if the mutation leaves it empty.
	/// </summary>
	private static void _MutatePng(ImageTagOverlay overlay, bool hasValue, bool createIfMissing, Func<PngTextBlock, PngTextBlock> mutate)
	{
		if (!hasValue && overlay.PngText is null)
		{
			return;
		}

		if (overlay.PngText is null)
		{
			if (!createIfMissing || !hasValue)
			{
				return;
			}
			overlay.EnsureEmptyBlock(ImageTagBlockKind.PngText);
		}

		overlay.PngText = mutate(overlay.PngText!);
		if (overlay.PngText.IsEmpty())
		{
			overlay.PngText = null;
		}
	}

	private static void _MutateJpegComment(ImageTagOverlay overlay, bool hasValue, bool createIfMissing, string? text)
	{
		if (!hasValue && overlay.JpegComment is null)
		{
			return;
		}

		if (overlay.JpegComment is null)
		{
			if (!createIfMissing || !hasValue)
			{
				return;
			}
			overlay.EnsureEmptyBlock(ImageTagBlockKind.JpegComment);
		}

		// The block is copied with its Comment replaced. Because Comment is null only when text
		// was null, a clear always removes the JPEG comment block, while an empty string keeps it.
		overlay.JpegComment = overlay.JpegComment! with { Comment = text };
		if (overlay.JpegComment.Comment is null)
		{
			overlay.JpegComment = null;
		}
	}

	private static void _MutateGifComment(ImageTagOverlay overlay, bool hasValue, bool createIfMissing, string? text)
	{
		if (!hasValue && overlay.GifComment is null)
		{
			return;
		}

		if (overlay.GifComment is null)
		{
			if (!createIfMissing || !hasValue)
			{
				return;
			}
			overlay.EnsureEmptyBlock(ImageTagBlockKind.GifComment);
		}

		// Mirrors the JPEG comment path: a null text removes the GIF comment block, and any other
		// string, even an empty one, is stored as the comment.
		overlay.GifComment = overlay.GifComment! with { Comment = text };
		if (overlay.GifComment.Comment is null)
		{
			overlay.GifComment = null;
		}
	}

	/// <summary>
	/// The write paths share this check. It throws without naming a parameter, unlike the inline
	/// read-side checks, which pass nameof(slot).
	/// </summary>
	private static void _RequireCommentKey(string key, string blockLabel)
	{
		if (!string.Equals(key, _CommentSlotKey, StringComparison.Ordinal))
		{
			throw new ArgumentException($"Unrecognized {blockLabel} field '{key}'.");
		}
	}
}
