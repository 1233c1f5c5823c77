/*
 * Holds the five PNG text fields as an immutable record; an empty string still counts as set.
 */
namespace Zenterel.Models.Tags.Image;

public sealed record PngTextBlock
{
	public string? Title { get; init; }

	public string? Author { get; init; }

	public string? Copyright { get; init; }

	public string? Comment { get; init; }

	public string? DateTaken { get; init; }

	public bool IsEmpty()
	{
		return PngTextFields.IsEmpty(this);
	}
}
