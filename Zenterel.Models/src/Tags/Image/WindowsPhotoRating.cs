/*
 * Maps a 1–5 star rating to the stored values 1, 25, 50, 75 and 99 and back, and recognizes the
 * two XMP rating property paths.
 */
using System;

namespace Zenterel.Models.Tags.Image;

public static class WindowsPhotoRating
{
	public const int TiffTag = 0x4746;
	public const int PercentTiffTag = 0x4749;

	public const string XmpNamespace = "http://ns.microsoft.com/photo/1.0/";
	public const string XmpPrefix = "MicrosoftPhoto";
	public const string XmpRatingProperty = "Rating";
	public const string XmpRatingPercentProperty = "RatingPercent";

	public static bool IsXmpPropertyPath(string propertyPath)
	{
		return propertyPath.Equals($"{XmpPrefix}:{XmpRatingProperty}", StringComparison.Ordinal)
			|| propertyPath.Equals($"{XmpPrefix}:{XmpRatingPercentProperty}", StringComparison.Ordinal);
	}

	public static int ToStored(int stars)
	{
		return stars switch
		{
			1 => 1,
			2 => 25,
			3 => 50,
			4 => 75,
			5 => 99,
			_ => throw new ArgumentOutOfRangeException(nameof(stars), stars, "Windows photo rating stars must be 1-5."),
		};
	}

	public static int? FromStored(int stored)
	{
		// Values outside 1–99, including 0, mean no rating.
		if (stored <= 0 || stored > 99)
		{
			return null;
		}

		// Each cutoff lies roughly halfway between two stored values, so every ToStored result
		// maps back to its own star count. For example, 50 is above 37 and at most 62, which gives
		// 3.
		if (stored <= 12) return 1;
		if (stored <= 37) return 2;
		if (stored <= 62) return 3;
		if (stored <= 87) return 4;

		return 5;
	}
}
