namespace Zenterel.Models.Tags.Image;

/// <summary>Block for GIF comment extensions.</summary>
public sealed record GifCommentBlock
{
	public string? Comment
	{
		get;
		init;
	}
}
