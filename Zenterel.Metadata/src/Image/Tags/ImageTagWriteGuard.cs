/*
 * Checks a finished tag write by reading both files with MetadataExtractor and flattening them
 * into maps from string keys to string values. Every key from either map is compared. Any
 * difference must be allowed by an AllowList built from the original and preview overlays;
 * otherwise an InvalidOperationException names the key and both values. Tag rows are keyed
 * "directory/type/name", with the keyword appended for PNG Textual Data rows. XMP properties are
 * keyed under their own prefix. Besides edited fields, the list tolerates codec-side leftovers,
 * such as thumbnail offsets and equivalent YCbCr rationals, once EXIF changes.
 */
using MetadataExtractor;
using MetadataExtractor.Formats.Xmp;
using Zenterel.Models.Tags.Image;
using System.Globalization;

namespace Zenterel.Metadata.Image.Tags;

/// <summary>Detects writes that corrupt unedited image format-layer tags.</summary>
public static class ImageTagWriteGuard
{
	/// <summary>Pins allowed diffs to fields the user actually edited.</summary>
	private readonly record struct AllowList(
		bool ExifPresenceChanged,
		bool ExifFieldsChanged,
		HashSet<int> EditedExifTagTypes,
		bool XmpPresenceChanged,
		HashSet<string> EditedXmpKeys,
		bool JpegCommentChanged,
		bool GifCommentChanged,
		HashSet<string> PngKeywords)
	{
		/// <summary>
		/// The checks run in order and the first match allows the difference. Any difference that
		/// matches none of them is rejected.
		/// </summary>
		public bool IsAllowed(string key, string? oldValue, string? newValue)
		{
			// XMP property rows flattened with the directory prefix already stripped.
			if (key.StartsWith(_XmpPropertyKeyPrefix, StringComparison.Ordinal))
			{
				return _IsAllowedXmpProperty(key[_XmpPropertyKeyPrefix.Length..], oldValue, newValue);
			}

			// Splits the key into the parts _Flatten built. For example, "Exif IFD0/270/Image
			// Description" gives directory "Exif IFD0", type "270", name "Image Description" and a
			// null keyword.
			var segments = key.Split('/', 4);
			var directory = segments[0];
			var typeSegment = segments.Length > 1 ? segments[1] : string.Empty;
			var tagName = segments.Length > 2 ? segments[2] : string.Empty;
			var pngKeyword = segments.Length > 3 ? segments[3] : null;

			// Codec-side leftovers (thumbnail offsets, YCbCrCoefficients) follow any EXIF rewrite.
			if (_IsLeftover(tagName, oldValue, newValue) && !_IsMakerNoteDirectory(directory))
			{
				// A leftover is tolerated only when EXIF fields or EXIF presence changed. With no
				// EXIF edit, it falls through to the checks below.
				if (ExifFieldsChanged || ExifPresenceChanged)
				{
					return true;
				}
			}

			// An edited tag number is allowed only inside modeled EXIF directories, so the same
			// number appearing in a maker-note directory is still guarded.
			if (int.TryParse(typeSegment, NumberStyles.Integer, CultureInfo.InvariantCulture, out var tagType)
				&& EditedExifTagTypes.Contains(tagType)
				&& _IsModeledExifDirectory(directory))
			{
				return true;
			}

			// Adding or removing EXIF allows every EXIF-family row to change, including maker
			// notes and vendor directories.
			if (ExifPresenceChanged && _IsExifDirectory(directory))
			{
				return true;
			}

			// Adding or removing XMP allows any row in a directory whose name starts with XMP.
			if (XmpPresenceChanged && directory.StartsWith("XMP", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}

			// "XMP Value Count" = the one-row summary when the packet has several properties.
			if (EditedXmpKeys.Count > 0
				&& directory.StartsWith("XMP", StringComparison.OrdinalIgnoreCase)
				&& tagName.Equals("XMP Value Count", StringComparison.Ordinal))
			{
				return true;
			}

			if (JpegCommentChanged && directory.Contains("JpegComment", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}

			if (GifCommentChanged && directory.Contains("GIF Comment", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}

			if (PngKeywords.Count > 0 && _IsPngTextDirectory(directory))
			{
				// Textual Data rows are named by field; dynamic keywords use the description prefix.
				var keyword = pngKeyword;
				// If _Flatten appended no keyword, one is taken from a "keyword: text" value in
				// the new or old description. Failing that, the tag name is used.
				if (string.IsNullOrEmpty(keyword))
				{
					var text = newValue ?? oldValue;
					var colon = text?.IndexOf(':') ?? -1;
					keyword = colon > 0 ? text![..colon].Trim() : tagName;
				}

				if (PngKeywords.Contains(keyword))
				{
					return true;
				}
			}

			return false;
		}

		private bool _IsAllowedXmpProperty(string propertyPath, string? oldValue, string? newValue)
		{
			// When XMP was added or removed, every XMP property may differ.
			if (XmpPresenceChanged)
			{
				return true;
			}

			// The property belongs to a field the user edited.
			if (Zenterel.Models.Tags.Image.XmpTagFields.TryGetKeyFromXmpPropertyPath(propertyPath, out var key)
				&& EditedXmpKeys.Contains(key))
			{
				return true;
			}

			// Any XMP edit may rewrite the Windows photo rating properties.
			if (Zenterel.Models.Tags.Image.WindowsPhotoRating.IsXmpPropertyPath(propertyPath) && EditedXmpKeys.Count > 0)
			{
				return true;
			}

			// The last check: once any XMP key was edited, a property that was emptied may still
			// pass as a leftover.
			return EditedXmpKeys.Count > 0 && _IsEmptyLangAltLeftover(propertyPath, oldValue, newValue);
		}

		private static bool _IsEmptyLangAltLeftover(string propertyPath, string? oldValue, string? newValue)
		{
			// Only changes that end in an empty or null value can count as this leftover.
			if (!string.IsNullOrEmpty(newValue))
			{
				return false;
			}

			// null->""/"" is a materialized container; "x-default"->"" is its xml:lang.
			if (string.IsNullOrEmpty(oldValue))
			{
				return true;
			}

			// Here an xml:lang attribute lost its "x-default" value. This is allowed only for
			// paths that map to a modeled XMP field.
			return propertyPath.EndsWith("/xml:lang", StringComparison.Ordinal)
				&& string.Equals(oldValue, "x-default", StringComparison.Ordinal)
				&& Zenterel.Models.Tags.Image.XmpTagFields.TryGetKeyFromXmpPropertyPath(propertyPath, out _);
		}

		private static bool _IsLeftover(string tagName, string? oldValue, string? newValue)
		{
			// These size and offset rows follow from the byte layout, so they count as leftovers
			// whatever their values are.
			if (tagName.Contains("Thumbnail Offset", StringComparison.OrdinalIgnoreCase)
				|| tagName.Equals("JPEG Interchange Format", StringComparison.OrdinalIgnoreCase)
				|| tagName.Contains("Thumbnail Length", StringComparison.OrdinalIgnoreCase)
				|| tagName.Contains("File Size", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}

			return tagName.Contains("YCbCr Coefficients", StringComparison.OrdinalIgnoreCase)
				&& _AreEquivalentRationals(oldValue, newValue);
		}

		// Compares rationals by cross-multiplying, so "299/100" and "598/200" count as unchanged.
		private static bool _AreEquivalentRationals(string? left, string? right)
		{
			if (left is null || right is null)
			{
				return false;
			}

			// Values are space-separated rational lists such as "299/1000 587/1000 114/1000". Both
			// lists need the same non-zero count and are compared pair by pair.
			var leftParts = left.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			var rightParts = right.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (leftParts.Length == 0 || leftParts.Length != rightParts.Length)
			{
				return false;
			}

			for (var i = 0; i < leftParts.Length; i++)
			{
				if (!_TryParseRational(leftParts[i], out var ln, out var ld)
					|| !_TryParseRational(rightParts[i], out var rn, out var rd)
					|| (ln * rd) != (rn * ld))
				{
					return false;
				}
			}

			return true;
		}

		private static bool _TryParseRational(string text, out long numerator, out long denominator)
		{
			numerator = 0;
			denominator = 0;

			var slash = text.IndexOf('/');
			// Rejects text with no slash, a leading slash or a trailing slash. A zero denominator
			// is also rejected, because "1/0" and "2/0" would otherwise cross-multiply to equal
			// values.
			if (slash <= 0 || slash == text.Length - 1)
			{
				return false;
			}

			return long.TryParse(text[..slash], out numerator)
				&& long.TryParse(text[(slash + 1)..], out denominator)
				&& denominator != 0;
		}

		private static bool _IsMakerNoteDirectory(string directory) =>
			directory.Contains("Makernote", StringComparison.OrdinalIgnoreCase)
			|| directory.Contains("Maker Note", StringComparison.OrdinalIgnoreCase);

		/// <summary>
		/// These are the directories where an edited tag number is enough to allow a change.
		/// </summary>
		private static bool _IsModeledExifDirectory(string directory) =>
			directory.StartsWith("Exif", StringComparison.OrdinalIgnoreCase)
			|| directory.Equals("GPS", StringComparison.OrdinalIgnoreCase)
			|| directory.Contains("Interoperability", StringComparison.OrdinalIgnoreCase)
			|| directory.Contains("Thumbnail", StringComparison.OrdinalIgnoreCase);

		/// <summary>
		/// This is a wider set that counts as EXIF when EXIF presence changes, and it adds
		/// maker-note and vendor directories.
		/// </summary>
		private static bool _IsExifDirectory(string directory) =>
			_IsModeledExifDirectory(directory)
			|| directory.StartsWith("PrintIM", StringComparison.OrdinalIgnoreCase)
			|| directory.StartsWith("Apple Run Time", StringComparison.OrdinalIgnoreCase)
			|| directory.StartsWith("Nikon PictureControl", StringComparison.OrdinalIgnoreCase)
			|| directory.StartsWith("Olympus ", StringComparison.OrdinalIgnoreCase)
			|| _IsMakerNoteDirectory(directory);

		/// <summary>
		/// The match on "PNG" ignores case, so any PNG directory counts, not just the tEXt and iTXt
		/// ones.
		/// </summary>
		private static bool _IsPngTextDirectory(string directory) =>
			directory.Contains("tEXt", StringComparison.Ordinal)
			|| directory.Contains("iTXt", StringComparison.Ordinal)
			|| directory.Contains("PNG", StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>XMP property paths reach the guard with the directory prefix already stripped.</summary>
	private const string _XmpPropertyKeyPrefix = "XMP-prop/";

	/// <summary>
	///   Compares format-layer tags between the pre-write backup and the written
	///   temp file for every tag other than the ones the user edited.
	/// </summary>
	public static void EnsureUneditedTagsUnchanged(
		string originalPath,
		string writtenPath,
		ImageTagOverlay original,
		ImageTagOverlay preview)
	{
		ArgumentException.ThrowIfNullOrWhiteSpace(originalPath);
		ArgumentException.ThrowIfNullOrWhiteSpace(writtenPath);
		ArgumentNullException.ThrowIfNull(original);
		ArgumentNullException.ThrowIfNull(preview);

		// The allow list comes from the overlays, while the compared values come from the files
		// themselves.
		var allow = _BuildAllowList(original, preview);
		var before = _Flatten(ImageMetadataReader.ReadMetadata(originalPath));
		var after = _Flatten(ImageMetadataReader.ReadMetadata(writtenPath));

		// Taking the union of keys means a row that exists on only one side is compared against
		// null. Two missing values compare as equal.
		foreach (var key in before.Keys.Union(after.Keys, StringComparer.Ordinal))
		{
			before.TryGetValue(key, out var oldValue);
			after.TryGetValue(key, out var newValue);
			if (string.Equals(oldValue, newValue, StringComparison.Ordinal))
			{
				continue;
			}

			if (!allow.IsAllowed(key, oldValue, newValue))
			{
				throw new InvalidOperationException(
					$"Image tag write changed unedited tag '{key}' from '{oldValue}' to '{newValue}'.");
			}
		}
	}

	private static AllowList _BuildAllowList(ImageTagOverlay original, ImageTagOverlay preview)
	{
		// Presence changes when exactly one of the two overlays has EXIF.
		var exifPresence = (original.Exif is null) != (preview.Exif is null);

		var xmpPresence = (original.Xmp is null) != (preview.Xmp is null);
		var jpegCommentChanged = !Equals(original.JpegComment, preview.JpegComment);
		var gifCommentChanged = !Equals(original.GifComment, preview.GifComment);
		// Field changes need EXIF on both sides. Adding or removing EXIF is covered by the
		// presence flag instead.
		var exifFieldsChanged = original.Exif is not null && preview.Exif is not null && !Equals(original.Exif, preview.Exif);

		var pngKeywords = new HashSet<string>(
			PngTextFields.DifferingKeywords(original.PngText, preview.PngText),
			StringComparer.Ordinal);

		var exifTagTypes = new HashSet<int>();
		if (exifFieldsChanged)
		{
			exifTagTypes = new HashSet<int>(
				ExifTagFields.DifferingTiffTagTypes(original.Exif!, preview.Exif!));
		}

		var xmpKeys = new HashSet<string>();
		// With XMP missing on either side, no keys are collected. The XmpPresenceChanged flag
		// covers that case.
		if (original.Xmp is not null && preview.Xmp is not null)
		{
			xmpKeys = new HashSet<string>(XmpTagFields.DifferingKeys(original.Xmp, preview.Xmp), StringComparer.Ordinal);
		}

		return new AllowList(exifPresence, exifFieldsChanged, exifTagTypes, xmpPresence, xmpKeys, jpegCommentChanged, gifCommentChanged, pngKeywords);
	}

	private static Dictionary<string, string?> _Flatten(IReadOnlyList<MetadataExtractor.Directory> directories)
	{
		var flat = new Dictionary<string, string?>(StringComparer.Ordinal);
		foreach (var directory in directories)
		{
			// The File directory describes the file itself, and its name differs between the
			// target and the temp file.
			if (directory.Name.Equals("File", StringComparison.OrdinalIgnoreCase))
			{
				continue;
			}

			foreach (var tag in directory.Tags)
			{
				var key = directory.Name + '/'
					+ tag.Type.ToString(CultureInfo.InvariantCulture) + '/'
					+ tag.Name;
				// Several Textual Data rows share one tag name and type, so the keyword keeps
				// their keys distinct. For example, a description of "Title: Sunset" gives a key
				// ending in "/Textual Data/Title".
				if (_TryPngTextualKeyword(tag.Name, tag.Description, out var keyword))
				{
					key = key + '/' + keyword;
				}

				// If two rows still produce the same key, the later row overwrites the earlier
				// one.
				flat[key] = tag.Description;
			}

			// XMP properties are added after the directory's tag rows, under the prefixed key.
			if (directory is XmpDirectory xmpDirectory)
			{
				foreach (var (propertyPath, value) in xmpDirectory.GetXmpProperties())
				{
					flat[_XmpPropertyKey(propertyPath)] = value;
				}
			}
		}

		return flat;
	}

	private static bool _TryPngTextualKeyword(string tagName, string? description, out string keyword)
	{
		keyword = string.Empty;
		if (!tagName.Equals("Textual Data", StringComparison.OrdinalIgnoreCase) || description is null)
		{
			return false;
		}

		var colon = description.IndexOf(':');
		// A missing colon, or a colon at position 0, means there is no keyword prefix to use.
		if (colon <= 0)
		{
			return false;
		}

		keyword = description[..colon].Trim();
		return keyword.Length > 0;
	}

	// Namespaced key so a property named like an exif tag cannot hit an exif allow-list entry.
	private static string _XmpPropertyKey(string propertyPath) =>
		_XmpPropertyKeyPrefix + propertyPath;
}
