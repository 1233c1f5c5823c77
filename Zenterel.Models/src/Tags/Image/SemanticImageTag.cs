/*
 * Collapses an image tag overlay into one flat record with one value per field. Each text field
 * and the rating are read through the slots that ImageTagFields lists for that field. The first
 * slot that returns a non-null value wins, so slot order sets which source takes priority. Date
 * taken is resolved separately, with an optional caller-supplied date as an extra input.
 */
using System;

namespace Zenterel.Models.Tags.Image;

public sealed record SemanticImageTag(
	string? Title,
	string? Caption,
	string? Comment,
	string? Author,
	string? Keywords,
	string? Copyright,
	DateTime? DateTaken,
	int? Rating)
{
	public static SemanticImageTag FromOverlay(
		ImageTagOverlay overlay,
		DateTime? metadataExtractorDateTaken = null)
	{
		ArgumentNullException.ThrowIfNull(overlay);

		string? title = _ReadText(overlay, ImageTagFields.For(ImageTagField.Title));
		string? caption = _ReadText(overlay, ImageTagFields.For(ImageTagField.Caption));
		string? comment = _ReadText(overlay, ImageTagFields.For(ImageTagField.Comment));
		string? author = _ReadText(overlay, ImageTagFields.For(ImageTagField.Author));
		string? keywords = _ReadText(overlay, ImageTagFields.For(ImageTagField.Keywords));
		string? copyright = _ReadText(overlay, ImageTagFields.For(ImageTagField.Copyright));
		DateTime? dateTaken = DateTakenOverlayRead.TryGet(overlay, metadataExtractorDateTaken);
		int? rating = _ReadRating(overlay, ImageTagFields.For(ImageTagField.Rating));

		return new SemanticImageTag(title, caption, comment, author, keywords, copyright, dateTaken, rating);
	}

	static string? _ReadText(ImageTagOverlay overlay, ImageTagFieldInfo row)
	{
		foreach (ImageTagFieldSlot slot in row.Slots)
		{
			string? text = ImageTagFieldSlotIo.GetText(overlay, slot);

			// An empty string is non-null, so it wins over later slots.
			if (text is not null)
			{
				return text;
			}
		}

		return null;
	}

	static int? _ReadRating(ImageTagOverlay overlay, ImageTagFieldInfo row)
	{
		foreach (ImageTagFieldSlot slot in row.Slots)
		{
			int? rating = ImageTagFieldSlotIo.GetRating(overlay, slot);

			if (rating is not null)
			{
				return rating;
			}
		}

		return null;
	}
}
