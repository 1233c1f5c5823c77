/*
 * Catalog of merged image tag fields, from title to rating. Each row lists the block slots that
 * hold the field, with the file kinds for which each slot counts as main. FieldToRow indexes the
 * rows by field, and TryMapBlockField does the reverse lookup from block and key. CanWrite and
 * ResolveMainSlots decide, per overlay, whether a field can be written and which slots receive it.
 * Both skip clear-only slots, and both fall back to a field's XMP slots when a JPEG's EXIF block
 * is flagged unreadable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Zenterel.Models.Tags.Image;

public static class ImageTagFields
{
	public const string Title = "Title";
	public const string Caption = "Caption";
	public const string Comment = "Comment";
	public const string Author = "Author";
	public const string Keywords = "Keywords";
	public const string Copyright = "Copyright";
	public const string DateTaken = "DateTaken";
	public const string Rating = "Rating";
	public const string ReadWriteJpegAndPng = "Read and write on JPEG and PNG.";
	public const string ReadWriteJpegGifAndPng = "Read and write on JPEG, GIF, and PNG.";
	public const string ReadWriteDateTaken = "Read on JPEG, PNG, HEIC, TIFF, and WebP. Write on JPEG and PNG.";

	/// <summary>
	/// Shared file-kind lists passed as the third slot argument. Secondary slots get s_None, so
	/// they list no file kind.
	/// </summary>
	private static readonly ImageTagFileKind[] s_JpegAndPng = [ImageTagFileKind.Jpeg, ImageTagFileKind.Png];
	private static readonly ImageTagFileKind[] s_JpegOnly = [ImageTagFileKind.Jpeg];
	private static readonly ImageTagFileKind[] s_PngOnly = [ImageTagFileKind.Png];
	private static readonly ImageTagFileKind[] s_GifOnly = [ImageTagFileKind.Gif];
	private static readonly ImageTagFileKind[] s_None = [];

	/// <summary>
	/// Each (block, key) pair occurs in exactly one row. XMP "Comment" belongs to Caption, while
	/// JPEG, GIF and PNG "Comment" belong to Comment. This keeps the reverse lookup unambiguous.
	/// Slots are kept in list order, which is also the order ResolveMainSlots returns them in. The
	/// Keywords EXIF slot is ClearOnly, so CanWrite and ResolveMainSlots never choose it.
	/// </summary>
	public static IReadOnlyList<ImageTagFieldInfo> All { get; } =
	[
		new ImageTagFieldInfo(
			Field: ImageTagField.Title,
			Key: Title,
			Label: "Title",
			Tip: "Read and write on JPEG and PNG. Main field: XMP Title. Also when present: Windows Title. Explorer shows XMP Title first.",
			Kind: ImageTagFieldKind.Text,
			Slots:
			[
				new ImageTagFieldSlot(ImageTagBlockKind.Xmp, Title, s_JpegAndPng),
				new ImageTagFieldSlot(ImageTagBlockKind.Exif, "WindowsTitle", s_None)
			]),
		new ImageTagFieldInfo(
			Field: ImageTagField.Caption,
			Key: Caption,
			Label: "Caption",
			Tip: "Read and write on JPEG and PNG. Main field: XMP Comment. Also when present: EXIF Comment. Photo description most apps show. Not the file's plain Comment.",
			Kind: ImageTagFieldKind.Text,
			Slots:
			[
				new ImageTagFieldSlot(ImageTagBlockKind.Xmp, "Comment", s_JpegAndPng),
				new ImageTagFieldSlot(ImageTagBlockKind.Exif, "Comment", s_None)
			]),
		new ImageTagFieldInfo(
			Field: ImageTagField.Comment,
			Key: Comment,
			Label: "Comment",
			Tip: "Read and write on JPEG, GIF, and PNG. Main field: JPEG COM, GIF comment, or PNG Comment. Also when present: Windows Comments. File's plain comment. Not Caption.",
			Kind: ImageTagFieldKind.Text,
			Slots:
			[
				new ImageTagFieldSlot(ImageTagBlockKind.Exif, "WindowsComments", s_None),
				new ImageTagFieldSlot(ImageTagBlockKind.JpegComment, "Comment", s_JpegOnly),
				new ImageTagFieldSlot(ImageTagBlockKind.GifComment, "Comment", s_GifOnly),
				new ImageTagFieldSlot(ImageTagBlockKind.PngText, "Comment", s_PngOnly)
			]),
		new ImageTagFieldInfo(
			Field: ImageTagField.Author,
			Key: Author,
			Label: "Author",
			Tip: "Read and write on JPEG and PNG. Main field: XMP Creator. Also when present: EXIF Artist, Windows Author. Explorer shows XMP Creator as Authors.",
			Kind: ImageTagFieldKind.Text,
			Slots:
			[
				new ImageTagFieldSlot(ImageTagBlockKind.Xmp, "Creator", s_JpegAndPng),
				new ImageTagFieldSlot(ImageTagBlockKind.Exif, "Artist", s_None),
				new ImageTagFieldSlot(ImageTagBlockKind.Exif, "WindowsAuthor", s_None)
			]),
		new ImageTagFieldInfo(
			Field: ImageTagField.Keywords,
			Key: Keywords,
			Label: "Keywords",
			Tip: "Read and write on JPEG and PNG. Main field: XMP Keywords. Also when present: clears Windows Keywords. Separate keywords with ;.",
			Kind: ImageTagFieldKind.Text,
			Slots:
			[
				new ImageTagFieldSlot(ImageTagBlockKind.Xmp, Keywords, s_JpegAndPng),
				new ImageTagFieldSlot(ImageTagBlockKind.Exif, "WindowsKeywords", s_None, ClearOnly: true)
			]),
		new ImageTagFieldInfo(
			Field: ImageTagField.Copyright,
			Key: Copyright,
			Label: "Copyright",
			Tip: "Read and write on JPEG and PNG. Main field: XMP Copyright. Also when present: EXIF Copyright. Explorer shows XMP Copyright.",
			Kind: ImageTagFieldKind.Text,
			Slots:
			[
				new ImageTagFieldSlot(ImageTagBlockKind.Xmp, Copyright, s_JpegAndPng),
				new ImageTagFieldSlot(ImageTagBlockKind.Exif, Copyright, s_None)
			]),
		new ImageTagFieldInfo(
			Field: ImageTagField.DateTaken,
			Key: DateTaken,
			Label: "Date Taken",
			Tip: "Read on JPEG, PNG, HEIC, TIFF, and WebP. Write on JPEG and PNG. Main field: EXIF Date Taken (JPEG), XMP Date Taken (PNG). Also when present: XMP Date Taken (JPEG), PNG Creation Time. Use yyyy-MM-dd HH:mm:ss or ISO 8601.",
			Kind: ImageTagFieldKind.DateTaken,
			Slots:
			[
				new ImageTagFieldSlot(ImageTagBlockKind.Exif, DateTaken, s_JpegOnly),
				new ImageTagFieldSlot(ImageTagBlockKind.Xmp, DateTaken, s_PngOnly),
				new ImageTagFieldSlot(ImageTagBlockKind.PngText, DateTaken, s_None)
			]),
		new ImageTagFieldInfo(
			Field: ImageTagField.Rating,
			Key: Rating,
			Label: "Rating",
			Tip: "Read and write on JPEG and PNG. Main field: XMP Rating. Also when present: Windows Rating. Stars 0-5. Empty or 0 clears.",
			Kind: ImageTagFieldKind.Rating,
			Slots:
			[
				new ImageTagFieldSlot(ImageTagBlockKind.Xmp, Rating, s_JpegAndPng),
				new ImageTagFieldSlot(ImageTagBlockKind.Exif, "WindowsRating", s_None)
			])
	];

	/// <summary>
	/// Built when the type initializes. ToDictionary would throw here if two rows shared a Field
	/// value.
	/// </summary>
	private static readonly Dictionary<ImageTagField, ImageTagFieldInfo> FieldToRow = All.ToDictionary(field => field.Field);

	public static ImageTagFieldInfo For(ImageTagField field)
	{
		// A field with no catalog row is treated as a caller error rather than returning null.
		return TryGet(field, out ImageTagFieldInfo? row) ? row : throw new ArgumentOutOfRangeException(nameof(field), field, "Missing Image Tag field catalog row.");
	}

	public static bool TryGet(ImageTagField field, [NotNullWhen(true)] out ImageTagFieldInfo? row)
	{
		return FieldToRow.TryGetValue(field, out row);
	}

	/// <summary>
	/// Case-sensitive ordinal match on the slot key, scanning rows and slots in catalog order.
	/// Example: (Exif, "Artist") maps to Author, and (PngText, "Comment") maps to Comment. A null
	/// or whitespace key throws before the scan.
	/// </summary>
	public static bool TryMapBlockField(ImageTagBlockKind kind, string fieldKey, out ImageTagField field)
	{
		ArgumentException.ThrowIfNullOrWhiteSpace(fieldKey);
		foreach (ImageTagFieldInfo row in All)
		{
			foreach (ImageTagFieldSlot slot in row.Slots)
			{
				if (slot.Block == kind && string.Equals(slot.Key, fieldKey, StringComparison.Ordinal))
				{
					field = row.Field;
					return true;
				}
			}
		}

		field = default;
		return false;
	}

	/// <summary>
	/// Returns true as soon as one slot is neither clear-only nor unwritable, and its data is
	/// either present on the overlay or main for the file kind. So an existing secondary slot can
	/// make a field writable even when no main slot applies.
	/// </summary>
	public static bool CanWrite(ImageTagOverlay overlay, ImageTagField field)
	{
		ArgumentNullException.ThrowIfNull(overlay);

		ImageTagFieldInfo row = For(field);
		foreach (ImageTagFieldSlot slot in row.Slots)
		{
			if (slot.ClearOnly || !ImageTagFieldSlotIo.IsBlockWritable(overlay, slot))
			{
				continue;
			}

			if (ImageTagFieldSlotIo.IsPresent(overlay, slot, row.Kind) || slot.IsMainFor(overlay.FileKind))
			{
				return true;
			}
		}

		// Example: a JPEG with an unreadable EXIF block still reports Date Taken as writable
		// through its XMP slot, even though that slot lists only PNG as main.
		return _UnreadableExifXmpFallbackSlots(overlay, row).Count > 0;
	}

	/// <summary>
	/// Unlike CanWrite, presence is ignored here: only main, writable, non-clear-only slots count.
	/// The list is allocated only on the first match.
	/// </summary>
	public static IReadOnlyList<ImageTagFieldSlot> ResolveMainSlots(ImageTagOverlay overlay, ImageTagFieldInfo row)
	{
		ArgumentNullException.ThrowIfNull(overlay);
		ArgumentNullException.ThrowIfNull(row);

		List<ImageTagFieldSlot>? list = null;
		foreach (ImageTagFieldSlot slot in row.Slots)
		{
			if (slot.ClearOnly || !slot.IsMainFor(overlay.FileKind) || !ImageTagFieldSlotIo.IsBlockWritable(overlay, slot))
			{
				continue;
			}

			list ??= [];
			list.Add(slot);
		}

		if (list is { Count: > 0 })
		{
			return list;
		}

		// The fallback may itself be empty, for example for Comment, which has no XMP slot.
		return _UnreadableExifXmpFallbackSlots(overlay, row);
	}

	public static bool XmpIsWritable(ImageTagOverlay overlay)
	{
		ArgumentNullException.ThrowIfNull(overlay);
		// Decided by file kind alone. No XMP block has to exist yet.
		return overlay.FileKind is ImageTagFileKind.Jpeg or ImageTagFileKind.Png;
	}

	public static bool ExifIsWritable(ImageTagOverlay overlay)
	{
		ArgumentNullException.ThrowIfNull(overlay);
		// A JPEG with no EXIF block counts as writable; only an existing block flagged Unreadable
		// blocks writes.
		return overlay.FileKind == ImageTagFileKind.Jpeg && overlay.Exif is not { Unreadable: true };
	}

	/// <summary>
	/// Applies only to a JPEG whose EXIF block is flagged unreadable. It then returns every
	/// non-clear-only XMP slot of the row, whatever file kinds those slots list as main.
	/// </summary>
	private static List<ImageTagFieldSlot> _UnreadableExifXmpFallbackSlots(ImageTagOverlay overlay, ImageTagFieldInfo row)
	{
		if (overlay.FileKind != ImageTagFileKind.Jpeg || overlay.Exif is not { Unreadable: true } || !XmpIsWritable(overlay))
		{
			return [];
		}

		List<ImageTagFieldSlot>? list = null;
		foreach (ImageTagFieldSlot slot in row.Slots)
		{
			if (slot.ClearOnly || slot.Block != ImageTagBlockKind.Xmp)
			{
				continue;
			}

			list ??= [];
			list.Add(slot);
		}

		// Returns a new empty list when the row has no XMP slot.
		return list ?? [];
	}
}
