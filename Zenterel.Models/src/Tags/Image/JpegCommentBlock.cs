/*
 * Holds the optional text of a JPEG comment as an immutable record.
 */
namespace Zenterel.Models.Tags.Image;

public sealed record JpegCommentBlock
{
	public string? Comment { get; init; }
}
