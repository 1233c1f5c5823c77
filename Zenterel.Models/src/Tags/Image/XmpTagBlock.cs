/*
 * Holds the XMP fields of an image together with the raw packet bytes, and compares blocks by
 * content. Equals and GetHashCode both work on the packet's bytes, so two blocks with separate but
 * identical arrays are equal and hash the same. Clone copies the array, so the copy shares no
 * buffer with the original.
 */
using System;
using System.Linq;

namespace Zenterel.Models.Tags.Image;

public sealed class XmpTagBlock : IEquatable<XmpTagBlock>
{
	public byte[] RawPacket { get; init; } = Array.Empty<byte>();

	public string? Title { get; init; }

	public string? Creator { get; init; }

	public string? Keywords { get; init; }

	public string? Comment { get; init; }

	public string? Copyright { get; init; }

	public DateTime? DateTaken { get; init; }

	public int? Rating { get; init; }

	public XmpTagBlock Clone()
	{
		return new XmpTagBlock
		{
			RawPacket = RawPacket.ToArray(),
			Title = Title,
			Creator = Creator,
			Keywords = Keywords,
			Comment = Comment,
			Copyright = Copyright,
			DateTaken = DateTaken,
			Rating = Rating,
		};
	}

	public bool Equals(XmpTagBlock? other)
	{
		if (other is null)
		{
			return false;
		}

		if (ReferenceEquals(this, other))
		{
			return true;
		}

		// A record would compare the array by reference; this compares its bytes, and
		// HashCode.AddBytes below keeps the hash consistent with that.
		return RawPacket.AsSpan().SequenceEqual(other.RawPacket)
			&& Title == other.Title
			&& Creator == other.Creator
			&& Keywords == other.Keywords
			&& Comment == other.Comment
			&& Copyright == other.Copyright
			&& DateTaken == other.DateTaken
			&& Rating == other.Rating;
	}

	public override bool Equals(object? obj)
	{
		return Equals(obj as XmpTagBlock);
	}

	public override int GetHashCode()
	{
		var hash = new HashCode();
		hash.AddBytes(RawPacket);
		hash.Add(Title);
		hash.Add(Creator);
		hash.Add(Keywords);
		hash.Add(Comment);
		hash.Add(Copyright);
		hash.Add(DateTaken);
		hash.Add(Rating);
		return hash.ToHashCode();
	}

	public bool IsEmpty()
	{
		return XmpTagFields.IsEmpty(this);
	}
}
