/*
 * Describes a fixed set of EXIF fields and gives typed, key-based access to them on an
 * ExifTagBlock. Each entry in All pairs a string key with a TIFF tag number, a value kind, a
 * label, help text and parse limits, and KeyToField indexes those entries by key. Getters and With
 * methods first check through _RequireKind that the key exists and has the requested kind, then
 * switch on the key to read a property or return a changed copy. IsSet, ValuesDiffer and
 * FormatFilterString route through _MapKind so that only the accessor for a field's own kind runs.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Zenterel.Models.Tags.Image;

public static class ExifTagFields
{
	/// <summary>
	/// Keys are compared ordinally and case-sensitively everywhere in this class, so "artist" is
	/// not found; each key also needs an arm in the Get and With switches for its kind.
	/// </summary>
	public const string Artist = "Artist";
	public const string Copyright = "Copyright";
	public const string DateTaken = "DateTaken";
	public const string Comment = "Comment";
	public const string WindowsTitle = "WindowsTitle";
	public const string WindowsSubject = "WindowsSubject";
	public const string WindowsAuthor = "WindowsAuthor";
	public const string WindowsKeywords = "WindowsKeywords";
	public const string WindowsComments = "WindowsComments";
	public const string WindowsRating = "WindowsRating";
	public const string Model = "Model";
	public const string Software = "Software";
	public const string ImageNumber = "ImageNumber";
	public const string DateTime = "DateTime";
	public const string DateTimeDigitized = "DateTimeDigitized";
	public const string Exposure = "Exposure";
	public const string FNumber = "FNumber";
	public const string Iso = "Iso";
	public const string FocalLength = "FocalLength";
	public const string FocalLength35mm = "FocalLength35mm";
	/// <summary>
	/// Prefixed to every description in All; the DateTime-kind entries also append _DateFormatHint.
	/// </summary>
	public const string ReadWrite = "Read on JPEG, PNG, TIFF, WebP, and HEIF/HEIC. Write on JPEG.";
	private const string _DateFormatHint = "Use yyyy-MM-dd HH:mm:ss or ISO 8601.";

	/// <summary>
	/// The order here is the order that IsEmpty and DifferingTiffTagTypes walk. Positional
	/// arguments run: key, TIFF tag, kind, label, help text, whole-number minimum and maximum, then
	/// number style, and non-Integer entries carry 0 and 0. A new entry also needs arms in the Get
	/// and With switches for its kind, or those calls reach their throwing default arm.
	/// </summary>
	public static IReadOnlyList<ExifTagField> All
	{
		get;
	} =
	[
		new ExifTagField(
			Artist,
			315,
			ExifTagFieldKind.Text,
			"Artist",
			$"{ReadWrite} EXIF {Artist} (photographer). Not the audio-tag {Artist} field.",
			0,
			0,
			ExifCameraNumberStyle.None),
		new ExifTagField(
			Copyright,
			33432,
			ExifTagFieldKind.Text,
			"Copyright",
			$"{ReadWrite} EXIF Copyright.",
			0,
			0,
			ExifCameraNumberStyle.None),
		new ExifTagField(
			DateTaken,
			36867,
			ExifTagFieldKind.DateTime,
			"Date Taken",
			$"{ReadWrite} Shot date (DateTimeOriginal). {_DateFormatHint}",
			0,
			0,
			ExifCameraNumberStyle.None),
		new ExifTagField(
			DateTime,
			306,
			ExifTagFieldKind.DateTime,
			"DateTime",
			$"{ReadWrite} When the file was last changed. Not Date Taken. {_DateFormatHint}",
			0,
			0,
			ExifCameraNumberStyle.None),
		new ExifTagField(
			DateTimeDigitized,
			36868,
			ExifTagFieldKind.DateTime,
			"DateTimeDigitized",
			$"{ReadWrite} When the photo was digitized. Not Date Taken. {_DateFormatHint}",
			0,
			0,
			ExifCameraNumberStyle.None),
		new ExifTagField(
			Comment,
			270,
			ExifTagFieldKind.Text,
			"Comment",
			$"{ReadWrite} EXIF Image Description. Not the file's plain JPEG {Comment}.",
			0,
			0,
			ExifCameraNumberStyle.None),
		new ExifTagField(
			WindowsTitle,
			40091,
			ExifTagFieldKind.Text,
			"Windows Title",
			$"{ReadWrite} Windows XP Title. Not XMP Title.",
			0,
			0,
			ExifCameraNumberStyle.None),
		new ExifTagField(
			WindowsSubject,
			40095,
			ExifTagFieldKind.Text,
			"Windows Subject",
			$"{ReadWrite} Windows XP Subject.",
			0,
			0,
			ExifCameraNumberStyle.None),
		new ExifTagField(
			WindowsAuthor,
			40093,
			ExifTagFieldKind.Text,
			"Windows Author",
			$"{ReadWrite} Windows XP Author (distinct from EXIF Artist).",
			0,
			0,
			ExifCameraNumberStyle.None),
		new ExifTagField(
			WindowsKeywords,
			40094,
			ExifTagFieldKind.Text,
			"Windows Keywords",
			$"{ReadWrite} Windows XP Keywords, separated with ;.",
			0,
			0,
			ExifCameraNumberStyle.None),
		new ExifTagField(
			WindowsComments,
			40092,
			ExifTagFieldKind.Text,
			"Windows Comments",
			$"{ReadWrite} Windows XP Comments.",
			0,
			0,
			ExifCameraNumberStyle.None),
		new ExifTagField(
			WindowsRating,
			WindowsPhotoRating.TiffTag,
			ExifTagFieldKind.Integer,
			"Windows Rating",
			$"{ReadWrite} Windows photo rating, 1-5 stars. Explorer Details uses this. Empty clears.",
			1,
			5,
			ExifCameraNumberStyle.None),
		new ExifTagField(
			Model,
			272,
			ExifTagFieldKind.Text,
			"Model",
			$"{ReadWrite} Camera model.",
			0,
			0,
			ExifCameraNumberStyle.None),
		new ExifTagField(
			Software,
			305,
			ExifTagFieldKind.Text,
			"Software",
			$"{ReadWrite} Software that wrote the EXIF, for example Lightroom.",
			0,
			0,
			ExifCameraNumberStyle.None),
		new ExifTagField(
			ImageNumber,
			37393,
			ExifTagFieldKind.Integer,
			"Image Number",
			$"{ReadWrite} EXIF Image Number. Whole number from 0 to 2147483647.",
			0,
			2147483647,
			ExifCameraNumberStyle.None),
		new ExifTagField(
			Exposure,
			33434,
			ExifTagFieldKind.Rational,
			"Exposure Time",
			$"{ReadWrite} Shutter speed. Use 1/60, 1/60 sec, or 0.016667.",
			0,
			0,
			ExifCameraNumberStyle.Exposure),
		new ExifTagField(
			FNumber,
			33437,
			ExifTagFieldKind.Rational,
			"FNumber",
			$"{ReadWrite} Aperture f-number. Use f/8, f/8.0, or 8.",
			0,
			0,
			ExifCameraNumberStyle.FNumber),
		new ExifTagField(
			Iso,
			34855,
			ExifTagFieldKind.Integer,
			"ISO Speed Ratings",
			$"{ReadWrite} ISO speed. Whole number from 0 to 2147483647.",
			0,
			2147483647,
			ExifCameraNumberStyle.None),
		new ExifTagField(
			FocalLength,
			37386,
			ExifTagFieldKind.Rational,
			"Focal Length",
			$"{ReadWrite} Focal length. Use 50 or 50 mm.",
			0,
			0,
			ExifCameraNumberStyle.Millimetres),
		new ExifTagField(
			FocalLength35mm,
			41989,
			ExifTagFieldKind.Integer,
			"Focal Length In 35mm Film",
			$"{ReadWrite} 35mm-equivalent focal length. Whole number from 1 to 10000, or 50 mm.",
			1,
			10000,
			ExifCameraNumberStyle.Millimetres),
	];

	/// <summary>
	/// Static initializers run in text order, so this must stay below All or All would still be
	/// null here. ToDictionary throws on a repeated key, so a duplicate key in All makes the class
	/// fail on first use.
	/// </summary>
	private static readonly Dictionary<string, ExifTagField> KeyToField =
		All.ToDictionary(
			static field => field.Key,
			StringComparer.Ordinal);

	/// <summary>
	/// On a miss, field is null and false is returned.
	/// </summary>
	public static bool TryGet(string key, [NotNullWhen(true)] out ExifTagField? field) =>
		KeyToField.TryGetValue(key, out field);

	/// <summary>
	/// True only when no field in All is set; a Text field holding an empty string counts as set,
	/// because IsSet tests for null alone.
	/// </summary>
	public static bool IsEmpty(ExifTagBlock block)
	{
		ArgumentNullException.ThrowIfNull(block);

		foreach (ExifTagField field in All)
		{
			if (IsSet(block, field))
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Returns the stored property value, which is null when unset. _RequireKind runs first, so a
	/// known key of another kind, such as Iso, throws the same ArgumentException as an unknown key;
	/// the default arm is reached only if a Text entry in All has no arm here.
	/// </summary>
	public static string? GetText(ExifTagBlock block, string key)
	{
		ArgumentNullException.ThrowIfNull(block);
		_RequireKind(key, ExifTagFieldKind.Text);

		return key switch
		{
			Artist => block.Artist,
			Copyright => block.Copyright,
			Comment => block.Comment,
			WindowsTitle => block.WindowsTitle,
			WindowsSubject => block.WindowsSubject,
			WindowsAuthor => block.WindowsAuthor,
			WindowsKeywords => block.WindowsKeywords,
			WindowsComments => block.WindowsComments,
			Model => block.Model,
			Software => block.Software,
			_ => throw new ArgumentException($"Unrecognized EXIF field '{key}'.", nameof(key)),
		};
	}

	/// <summary>
	/// Same checks as GetText, limited to the three DateTime-kind keys.
	/// </summary>
	public static DateTime? GetDateTime(ExifTagBlock block, string key)
	{
		ArgumentNullException.ThrowIfNull(block);
		_RequireKind(key, ExifTagFieldKind.DateTime);

		return key switch
		{
			DateTaken => block.DateTaken,
			DateTime => block.DateTime,
			DateTimeDigitized => block.DateTimeDigitized,
			_ => throw new ArgumentException($"Unrecognized EXIF field '{key}'.", nameof(key)),
		};
	}

	/// <summary>
	/// Returns a copy made with a with expression and leaves the passed block unchanged. Text is
	/// stored as given, so null clears the field and an empty string is kept as a set value.
	/// </summary>
	public static ExifTagBlock WithText(ExifTagBlock block, string key, string? text)
	{
		ArgumentNullException.ThrowIfNull(block);
		_RequireKind(key, ExifTagFieldKind.Text);

		return key switch
		{
			Artist => block with { Artist = text },
			Copyright => block with { Copyright = text },
			Comment => block with { Comment = text },
			WindowsTitle => block with { WindowsTitle = text },
			WindowsSubject => block with { WindowsSubject = text },
			WindowsAuthor => block with { WindowsAuthor = text },
			WindowsKeywords => block with { WindowsKeywords = text },
			WindowsComments => block with { WindowsComments = text },
			Model => block with { Model = text },
			Software => block with { Software = text },
			_ => throw new ArgumentException($"Unrecognized EXIF field '{key}'.", nameof(key)),
		};
	}

	public static ExifTagBlock WithDateTime(ExifTagBlock block, string key, DateTime? value)
	{
		ArgumentNullException.ThrowIfNull(block);
		_RequireKind(key, ExifTagFieldKind.DateTime);

		return key switch
		{
			DateTaken => block with { DateTaken = value },
			DateTime => block with { DateTime = value },
			DateTimeDigitized => block with { DateTimeDigitized = value },
			_ => throw new ArgumentException($"Unrecognized EXIF field '{key}'.", nameof(key)),
		};
	}

	/// <summary>
	/// Returns the value as stored; this getter does not check the range listed in All.
	/// </summary>
	public static int? GetInteger(ExifTagBlock block, string key)
	{
		ArgumentNullException.ThrowIfNull(block);
		_RequireKind(key, ExifTagFieldKind.Integer);

		return key switch
		{
			ImageNumber => block.ImageNumber,
			WindowsRating => block.WindowsRating,
			Iso => block.Iso,
			FocalLength35mm => block.FocalLength35mm,
			_ => throw new ArgumentException($"Unrecognized EXIF field '{key}'.", nameof(key)),
		};
	}

	/// <summary>
	/// Writes any int or null without a range check, so the limits from All must be applied before
	/// this call; the overlay path passes them to ImageTagFieldText.ParseInteger.
	/// </summary>
	public static ExifTagBlock WithInteger(ExifTagBlock block, string key, int? value)
	{
		ArgumentNullException.ThrowIfNull(block);
		_RequireKind(key, ExifTagFieldKind.Integer);

		return key switch
		{
			ImageNumber => block with { ImageNumber = value },
			WindowsRating => block with { WindowsRating = value },
			Iso => block with { Iso = value },
			FocalLength35mm => block with { FocalLength35mm = value },
			_ => throw new ArgumentException($"Unrecognized EXIF field '{key}'.", nameof(key)),
		};
	}

	public static ExifRational? GetRational(ExifTagBlock block, string key)
	{
		ArgumentNullException.ThrowIfNull(block);
		_RequireKind(key, ExifTagFieldKind.Rational);

		return key switch
		{
			Exposure => block.Exposure,
			FNumber => block.FNumber,
			FocalLength => block.FocalLength,
			_ => throw new ArgumentException($"Unrecognized EXIF field '{key}'.", nameof(key)),
		};
	}

	public static ExifTagBlock WithRational(ExifTagBlock block, string key, ExifRational? value)
	{
		ArgumentNullException.ThrowIfNull(block);
		_RequireKind(key, ExifTagFieldKind.Rational);

		return key switch
		{
			Exposure => block with { Exposure = value },
			FNumber => block with { FNumber = value },
			FocalLength => block with { FocalLength = value },
			_ => throw new ArgumentException($"Unrecognized EXIF field '{key}'.", nameof(key)),
		};
	}

	/// <summary>
	/// Lists the TIFF tag numbers whose values differ between the two blocks, in All order. A
	/// Windows Rating change adds WindowsPhotoRating.PercentTiffTag right after its own tag.
	/// Example: if only Artist and WindowsRating differ, the result is [315,
	/// WindowsPhotoRating.TiffTag, WindowsPhotoRating.PercentTiffTag]; identical blocks give an
	/// empty list.
	/// </summary>
	public static IReadOnlyList<int> DifferingTiffTagTypes(ExifTagBlock original, ExifTagBlock preview)
	{
		ArgumentNullException.ThrowIfNull(original);
		ArgumentNullException.ThrowIfNull(preview);

		List<int> tagTypes = [];
		foreach (ExifTagField field in All)
		{
			if (!ValuesDiffer(original, preview, field))
			{
				continue;
			}

			tagTypes.Add(field.TiffTagType);
			if (field.Key == WindowsRating)
			{
				tagTypes.Add(WindowsPhotoRating.PercentTiffTag);
			}
		}

		return tagTypes;
	}

	public static bool IsSet(ExifTagBlock block, ExifTagField field)
	{
		ArgumentNullException.ThrowIfNull(block);
		ArgumentNullException.ThrowIfNull(field);

		// Null is the only unset state. _MapKind runs just the accessor for the field's kind,
		// because the accessors for the other kinds would throw in _RequireKind.
		return _MapKind(
			field,
			dateTime: () => GetDateTime(block, field.Key) is not null,
			integer: () => GetInteger(block, field.Key) is not null,
			rational: () => GetRational(block, field.Key) is not null,
			text: () => GetText(block, field.Key) is not null);
	}

	/// <summary>
	/// A set value against an unset one counts as a difference; two set values are compared by
	/// kind.
	/// </summary>
	public static bool ValuesDiffer(ExifTagBlock original, ExifTagBlock preview, ExifTagField field)
	{
		ArgumentNullException.ThrowIfNull(original);
		ArgumentNullException.ThrowIfNull(preview);
		ArgumentNullException.ThrowIfNull(field);

		return _MapKind(
			field,
			dateTime: () =>
			{
				DateTime? a = GetDateTime(original, field.Key);
				DateTime? b = GetDateTime(preview, field.Key);
				// One set and one unset value differ. When both are unset, the next return gives
				// false because a is null. DateTime equality compares ticks only, so the same tick
				// count with a different Kind counts as equal.
				if ((a is null) != (b is null))
				{
					return true;
				}

				return a is not null && a.GetValueOrDefault() != b.GetValueOrDefault();
			},
			integer: () =>
			{
				int? a = GetInteger(original, field.Key);
				int? b = GetInteger(preview, field.Key);
				// GetValueOrDefault maps null to 0, so HasValue is compared as well. Null against
				// 0 gives 0 == 0 but false == true, so the values differ; 5 against 5 gives no
				// difference.
				return !(a.GetValueOrDefault() == b.GetValueOrDefault() && a.HasValue == b.HasValue);
			},
			rational: () =>
			{
				ExifRational? a = GetRational(original, field.Key);
				ExifRational? b = GetRational(preview, field.Key);
				// Same shape as the DateTime branch, using ExifRational's own equality for set
				// values.
				if ((a is null) != (b is null))
				{
					return true;
				}

				return a is not null && a.GetValueOrDefault() != b.GetValueOrDefault();
			},
			text: () =>
			{
				string? a = GetText(original, field.Key);
				string? b = GetText(preview, field.Key);
				// Ordinal and case-sensitive; null and an empty string count as different.
				return !string.Equals(a, b, StringComparison.Ordinal);
			});
	}

	/// <summary>
	/// Unset Text yields an empty string. The other kinds pass their possibly null value to an
	/// ImageTagFieldText formatter, and all three DateTime-kind fields use FormatDateTaken.
	/// </summary>
	public static string FormatFilterString(ExifTagBlock block, ExifTagField field)
	{
		ArgumentNullException.ThrowIfNull(block);
		ArgumentNullException.ThrowIfNull(field);

		return _MapKind(
			field,
			dateTime: () => ImageTagFieldText.FormatDateTaken(GetDateTime(block, field.Key)),
			integer: () => ImageTagFieldText.FormatInteger(GetInteger(block, field.Key)),
			rational: () => ImageTagFieldText.FormatRational(GetRational(block, field.Key)),
			text: () => GetText(block, field.Key) ?? string.Empty);
	}

	/// <summary>
	/// Runs exactly one delegate, chosen by field.Kind, and never calls the others. A kind outside
	/// the four listed throws ArgumentOutOfRangeException.
	/// </summary>
	private static TResult _MapKind<TResult>(
		ExifTagField field,
		Func<TResult> dateTime,
		Func<TResult> integer,
		Func<TResult> rational,
		Func<TResult> text) =>
		field.Kind switch
		{
			ExifTagFieldKind.DateTime => dateTime(),
			ExifTagFieldKind.Integer => integer(),
			ExifTagFieldKind.Rational => rational(),
			ExifTagFieldKind.Text => text(),
			_ => throw new ArgumentOutOfRangeException(nameof(field), field.Kind, "Unrecognized EXIF field kind."),
		};

	/// <summary>
	/// Throws the same message for unknown keys and for known keys of another kind; for example, a
	/// Text check on "Iso" fails because Iso is an Integer field.
	/// </summary>
	private static void _RequireKind(string key, ExifTagFieldKind kind)
	{
		if (!TryGet(key, out ExifTagField? field) || field.Kind != kind)
		{
			throw new ArgumentException($"Unrecognized EXIF field '{key}'.", nameof(key));
		}
	}
}
