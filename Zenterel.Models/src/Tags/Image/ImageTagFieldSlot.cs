namespace Zenterel.Models.Tags.Image;

/// <summary>
/// Identifies one projected Image Tag edit field by metadata block + stable key, independent of
/// which concrete block kind currently stores the source. Keys are short field keys for
/// single-block fields and the literal <c>"Comment"</c> key for the comment-style text blocks.
/// MainFor records which file formats promote this slot to the "main" projected field;
/// ClearOnly marks a slot that is only offered for clearing.
/// </summary>
public sealed record ImageTagFieldSlot(ImageTagBlockKind Block, string Key, IReadOnlyList<ImageTagFileKind> MainFor, bool ClearOnly = false)
{
	/// <summary>Returns true when the slot is the promoted "main" projection for <paramref name="fileKind"/>.</summary>
	public bool IsMainFor(ImageTagFileKind fileKind)
	{
		for (int i = 0; i < MainFor.Count; i++)
		{
			if (MainFor[i] == fileKind)
			{
				return true;
			}
		}
		return false;
	}
}
