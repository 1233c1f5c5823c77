/*
 * Reads the EXIF, XMP, JPEG comment, PNG text and GIF comment tags of an image into an
 * ImageTagOverlay, and writes edits back by patching the file's raw bytes. Read picks a parser
 * from the file kind that the extension maps to. Apply patches only the blocks whose original and
 * preview values differ, and writes the result to a sibling temp file. It then lets
 * ImageTagWriteGuard compare the untouched target with that temp file, and swaps the temp file
 * over the target only if the guard passes. The allow list the guard uses comes from the same two
 * overlays, so the original overlay must describe the file's current tags.
 */
using System.Diagnostics;
using System.Text;
using Zenterel.Models.Media;
using Zenterel.Models.Rename;
using Zenterel.Models.Tags.Image;
using Zenterel.Utils;

namespace Zenterel.Metadata.Image.Tags;

/// <summary>
///   Reads and byte-patches image format-layer tags on a temp file, then verifies
///   tags the user did not edit kept their original value.
///   Wire-framing stays in the packet/chunk/segment modules.
/// </summary>
public static class ImageTagPersistence
{
	/// <summary>Reads the persistable format-layer tags present in <paramref name="absolutePath"/>.</summary>
	public static ImageTagOverlay Read(string absolutePath)
	{
		absolutePath.RequireExistingRegularFile();

		var extension = FileMeta.ExtensionWithoutDot(absolutePath);
		MediaExtensionPolicy.EnsureSupported(MediaExtensionFamily.ImageTags, extension);

		var kind = ImageTagFilePolicy.FileKindFromExtension(extension);
		var overlay = new ImageTagOverlay { FileKind = kind };
		switch (kind)
		{
			case ImageTagFileKind.Jpeg:
				_ReadJpeg(File.ReadAllBytes(absolutePath), overlay);
				break;

			case ImageTagFileKind.Png:
				_ReadPng(File.ReadAllBytes(absolutePath), overlay);
				break;

			case ImageTagFileKind.Gif:
				_ReadGif(absolutePath, overlay);
				break;

			case ImageTagFileKind.Unknown:
				throw new UnreachableException("ImageTags whitelist and FileKindFromExtension drifted.");

			default:
				throw new UnreachableException($"Unexpected image tag file kind '{kind}'.");
		}

		return overlay;
	}

	/// <summary>Test seam: runs after the temp file is written and before the guard.</summary>
	internal static Action<string>? MutateTempBeforeGuardForTests { get; set; }

	/// <summary>
	///   Writes the edited format-layer tags into <paramref name="absolutePath"/> via a
	///   sibling temp file, then re-reads the temp file and rejects the write if any tag
	///   the user did not edit changed.
	/// </summary>
	public static void Apply(string absolutePath, ImageTagOverlay originalOverlay, ImageTagOverlay previewOverlay)
	{
		ArgumentNullException.ThrowIfNull(originalOverlay);
		ArgumentNullException.ThrowIfNull(previewOverlay);

		// Equal overlays mean there is nothing to write, but the file must still exist, so a
		// missing path fails here the same way it would on a real write.
		if (previewOverlay.Equals(originalOverlay))
		{
			absolutePath.RequireExistingRegularFile();
			return;
		}

		absolutePath.RequireExistingRegularFile();

		var extension = FileMeta.ExtensionWithoutDot(absolutePath);
		MediaExtensionPolicy.EnsureSupported(MediaExtensionFamily.ImageTags, extension);

		var fileKind = ImageTagFilePolicy.FileKindFromExtension(extension);

		// Runs before any bytes are read. It only checks blocks that the preview adds, because
		// blocks already in the original are ones the file already carries.
		_EnsureIntroducedBlocksSupported(
			fileKind, extension, originalOverlay, previewOverlay);

		var bytes = File.ReadAllBytes(absolutePath);
		bytes = _PatchBytes(bytes, fileKind, originalOverlay, previewOverlay);

		// The temp file sits beside the target so File.Replace can swap them in one directory. The
		// 32-hex-digit GUID suffix keeps concurrent writes from sharing a temp name.
		var tmp = absolutePath + ".mfrtmp-" + Guid.NewGuid().ToString("N");
		try
		{
			File.WriteAllBytes(tmp, bytes);
			// Runs between the write and the guard, so a test can damage the temp file and see the
			// guard reject it.
			MutateTempBeforeGuardForTests?.Invoke(tmp);
			// At this point absolutePath still holds the old bytes. If this call throws, the catch
			// below runs and File.Replace is never reached.
			ImageTagWriteGuard.EnsureUneditedTagsUnchanged(
				absolutePath, tmp, originalOverlay, previewOverlay);
			// The null backup argument means File.Replace keeps no copy of the replaced file.
			File.Replace(tmp, absolutePath, null);
		}
		catch
		{
			// This also covers a failed File.Replace, which may or may not have consumed the temp
			// file, so existence is checked before deleting.
			if (File.Exists(tmp))
			{
				File.Delete(tmp);
			}

			throw;
		}
	}

	private static void _EnsureIntroducedBlocksSupported(
		ImageTagFileKind fileKind,
		string extension,
		ImageTagOverlay originalOverlay,
		ImageTagOverlay previewOverlay)
	{
		// A block present in the preview but absent from the original is a new one.
		// ImageTagFilePolicy decides whether this file kind can hold it.
		foreach (var kind in previewOverlay.GetPresentBlockKinds())
		{
			if (originalOverlay.HasBlock(kind))
			{
				continue;
			}

			ImageTagFilePolicy.EnsureSupported(fileKind, kind, extension);
		}
	}

	/// <summary>
	/// GIF patching takes only the comment strings. A missing block on either side becomes a null
	/// comment.
	/// </summary>
	private static byte[] _PatchBytes(
		byte[] bytes,
		ImageTagFileKind fileKind,
		ImageTagOverlay original,
		ImageTagOverlay preview) => fileKind switch
	{
		ImageTagFileKind.Jpeg => _PatchJpeg(bytes, original, preview),
		ImageTagFileKind.Png => _PatchPng(bytes, original, preview),
		ImageTagFileKind.Gif => ExifPacketIo.ApplyGifComment(bytes, original.GifComment?.Comment, preview.GifComment?.Comment),
		ImageTagFileKind.Unknown => throw new UnreachableException("ImageTags whitelist and FileKindFromExtension drifted."),
		_ => throw new UnreachableException($"Unexpected image tag file kind '{fileKind}'."),
	};

	/// <summary>
	/// Each block is rewritten only when it differs, in the order EXIF, XMP, COM. Each step takes
	/// the byte array that the step before it returned.
	/// </summary>
	private static byte[] _PatchJpeg(byte[] bytes, ImageTagOverlay original, ImageTagOverlay preview)
	{
		if (!Equals(original.Exif, preview.Exif))
		{
			bytes = ExifPacketIo.Apply(bytes, original.Exif, preview.Exif);
		}

		if (!Equals(original.Xmp, preview.Xmp))
		{
			// JPEG passes an explicit packet size limit, while the PNG path relies on Apply's
			// default.
			var packet = XmpPacketIo.Apply(original.Xmp, preview.Xmp, XmpPacketIo.MaxJpegXmpPacketBytes);
			bytes = JpegSegments.ReplaceOrInsertXmp(bytes, packet);
		}

		if (!Equals(original.JpegComment, preview.JpegComment))
		{
			// The comment is encoded as Latin-1, matching how _ReadJpegComment decodes it. A null
			// preview comment gives a null payload.
			var payload = preview.JpegComment?.Comment is { } comment
				? Encoding.Latin1.GetBytes(comment)
				: null;
			bytes = JpegSegments.ReplaceOrInsertCom(bytes, payload);
		}

		return bytes;
	}

	private static byte[] _PatchPng(byte[] bytes, ImageTagOverlay original, ImageTagOverlay preview)
	{
		if (!Equals(original.Xmp, preview.Xmp))
		{
			var packet = XmpPacketIo.Apply(original.Xmp, preview.Xmp);
			bytes = PngChunks.ReplaceOrInsertXmp(bytes, packet);
		}

		// If the whole PNG text block is unchanged, no text chunk is touched.
		if (Equals(original.PngText, preview.PngText))
		{
			return bytes;
		}

		// Every known field is compared, and a missing block counts as null text for each field.
		// For example, if Title stays "A" and Author goes from null to "B", only the Author
		// keyword chunk is rewritten.
		foreach (var field in PngTextFields.All)
		{
			var oldText = original.PngText is null ? null : PngTextFields.GetText(original.PngText, field.Key);
			var newText = preview.PngText is null ? null : PngTextFields.GetText(preview.PngText, field.Key);
			bytes = _PatchPngText(bytes, field.Keyword, oldText, newText);
		}

		return bytes;
	}

	private static byte[] _PatchPngText(byte[] bytes, string keyword, string? original, string? preview)
	{
		// The comparison is ordinal, so a change that only alters letter case is still written.
		if (string.Equals(original, preview, StringComparison.Ordinal))
		{
			return bytes;
		}

		return PngChunks.ReplaceOrInsertText(bytes, keyword, preview);
	}

	private static void _ReadJpeg(byte[] bytes, ImageTagOverlay overlay)
	{
		var segments = JpegSegments.List(bytes);
		overlay.Exif = _ReadJpegExif(bytes, segments);
		overlay.Xmp = _ReadXmp(JpegSegments.FindXmpPacket(segments));
		overlay.JpegComment = _ReadJpegComment(segments);
	}

	/// <summary>
	///   Returns null when the file has no EXIF yet, keeping an empty block only
	///   when an APP1 EXIF segment is actually present.
	/// </summary>
	private static ExifTagBlock? _ReadJpegExif(byte[] jpegBytes, IReadOnlyList<JpegSegment> segments)
	{
		// An unreadable block is returned as is, so the caller sees unreadable EXIF rather than a
		// missing block.
		var block = ExifPacketIo.Read(jpegBytes);
		if (block.Unreadable)
		{
			return block;
		}

		var packet = JpegSegments.FindExifApp1Payload(segments);
		// An empty block with an APP1 EXIF segment stays non-null. This keeps "empty EXIF"
		// distinct from "no EXIF", which the guard's EXIF presence check depends on.
		if (packet is null && block.IsEmpty())
		{
			return null;
		}

		return block;
	}

	private static void _ReadPng(byte[] bytes, ImageTagOverlay overlay)
	{
		var chunks = PngChunks.List(bytes);
		overlay.Xmp = _ReadXmp(PngChunks.FindXmpPacket(chunks));
		overlay.PngText = _ReadPngText(chunks);
	}

	private static PngTextBlock? _ReadPngText(IReadOnlyList<PngChunk> chunks)
	{
		var block = new PngTextBlock();
		foreach (var field in PngTextFields.All)
		{
			// Text that is empty or whitespace after trimming counts as absent for that field.
			var text = PngChunks.FindText(chunks, field.Keyword).TrimmedOrNull();
			if (text is not null)
			{
				block = PngTextFields.WithText(block, field.Key, text);
			}
		}

		// A file without any known text keyword gets a null PngText block rather than an empty
		// one.
		return block.IsEmpty() ? null : block;
	}

	private static void _ReadGif(string absolutePath, ImageTagOverlay overlay)
	{
		var comment = ExifPacketIo.ReadGifComment(File.ReadAllBytes(absolutePath));
		if (comment is not null)
		{
			overlay.GifComment = new GifCommentBlock { Comment = comment };
		}
	}

	private static XmpTagBlock? _ReadXmp(byte[] packet)
	{
		// A null or zero-length packet both mean the file has no XMP.
		if (packet is not { Length: > 0 })
		{
			return null;
		}

		return XmpPacketIo.Read(packet);
	}

	/// <summary>Returns null when no COM segment is present.</summary>
	private static JpegCommentBlock? _ReadJpegComment(IReadOnlyList<JpegSegment> segments)
	{
		var payload = JpegSegments.FindComPayload(segments);
		if (payload is null)
		{
			return null;
		}

		// A COM segment whose text is empty or only whitespace yields a null block, the same as
		// having no segment.
		var comment = Encoding.Latin1.GetString(payload).TrimmedOrNull();
		return comment is null ? null : new JpegCommentBlock { Comment = comment };
	}
}
