/*
 * Defines the PNG text fields and the key-based operations on a PngTextBlock. The order of All
 * sets the order in which IsEmpty checks fields and DifferingKeywords reports them. GetText and
 * WithText validate the key against KeyToField and then map it to a property through a switch. A
 * new field therefore needs a constant, an entry in All and an arm in both switches.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Zenterel.Models.Tags.Image;

public static class PngTextFields
{
	public const string Title = "Title";
	public const string Author = "Author";
	public const string Copyright = "Copyright";
	public const string Comment = "Comment";
	public const string DateTaken = "DateTaken";

	public const string ReadWrite = "Read and write on PNG.";

	/// <summary>
	/// Keys match ordinally, so lookup is case-sensitive: "title" is not found.
	/// </summary>
	public static bool TryGet(string key, [NotNullWhen(true)] out PngTextField? field)
	{
		return KeyToField.TryGetValue(key, out field);
	}

	public static bool IsEmpty(PngTextBlock block)
	{
		ArgumentNullException.ThrowIfNull(block);

		// Only null counts as unset; a field holding an empty string makes the block non-empty.
		foreach (PngTextField f in All)
		{
			if (GetText(block, f.Key) is not null)
			{
				return false;
			}
		}

		return true;
	}

	public static string? GetText(PngTextBlock block, string key)
	{
		ArgumentNullException.ThrowIfNull(block);

		if (!TryGet(key, out _))
		{
			throw new System.ArgumentException($"Unrecognized PNG text field '{key}'.", nameof(key));
		}

		return key switch
		{
			Title => block.Title,
			Author => block.Author,
			Copyright => block.Copyright,
			Comment => block.Comment,
			DateTaken => block.DateTaken,
			_ => throw new System.ArgumentException($"Unrecognized PNG text field '{key}'.", nameof(key)),
		};
	}

	public static PngTextBlock WithText(PngTextBlock block, string key, string? text)
	{
		ArgumentNullException.ThrowIfNull(block);

		if (!TryGet(key, out _))
		{
			throw new System.ArgumentException($"Unrecognized PNG text field '{key}'.", nameof(key));
		}

		// Returns a new record through a with-expression; the passed block is left unchanged.
		return key switch
		{
			Title => block with { Title = text },
			Author => block with { Author = text },
			Copyright => block with { Copyright = text },
			Comment => block with { Comment = text },
			DateTaken => block with { DateTaken = text },
			_ => throw new System.ArgumentException($"Unrecognized PNG text field '{key}'.", nameof(key)),
		};
	}

	public static IReadOnlyList<string> DifferingKeywords(
		PngTextBlock? original,
		PngTextBlock? preview)
	{
		// Static Equals handles nulls and uses record value equality, so two null or two equal
		// blocks give no keywords.
		if (Equals(original, preview))
		{
			return Array.Empty<string>();
		}

		List<string> keywords = new();

		foreach (PngTextField f in All)
		{
			// A null block counts as having every field null, so each field set on the other block
			// is reported.
			string? a = original is null ? null : GetText(original, f.Key);
			string? b = preview is null ? null : GetText(preview, f.Key);

			if (!string.Equals(a, b, StringComparison.Ordinal))
			{
				// The stored keyword is reported, not the key: a changed DateTaken gives "Creation
				// Time".
				keywords.Add(f.Keyword);
			}
		}

		return keywords;
	}

	public static IReadOnlyList<PngTextField> All { get; } = new[]
	{
		new PngTextField(
			Title,
			Title,
			"Title",
			$"{ReadWrite} PNG Title. Explorer ignores this; use XMP Title for Explorer."),
		new PngTextField(
			Author,
			Author,
			"Author",
			$"{ReadWrite} PNG Author."),
		new PngTextField(
			Copyright,
			Copyright,
			"Copyright",
			$"{ReadWrite} PNG Copyright."),
		new PngTextField(
			Comment,
			Comment,
			"Comment",
			$"{ReadWrite} PNG Comment."),
		new PngTextField(
			DateTaken,
			"Creation Time",
			"Date Taken",
			$"{ReadWrite} PNG Date Taken (Creation Time). Use yyyy-MM-dd HH:mm:ss or ISO 8601."),
	};

	/// <summary>
	/// Static initializers run in textual order, so this must stay below All; ToDictionary also
	/// throws if two fields share a key.
	/// </summary>
	static readonly Dictionary<string, PngTextField> KeyToField =
		All.ToDictionary(f => f.Key, StringComparer.Ordinal);
}
