/*
 * Models the Apple ilst text tag of an MPEG-4 file. Each atom type is identified by its upper-case
 * hex text, and rows are ordered by that text. AppleTagData compares its rows in sequence, so tags
 * holding the same atoms match only when both keep their rows in the same order. AudioTagOverlay
 * equality relies on these value comparisons.
 */
using System.Collections.Immutable;

namespace Zenterel.Models.Tags.Audio.Apple;

/// <summary>Apple ilst text atoms, keyed by the hex form of their 4-byte type (©nam = A96E616D).</summary>
public static class AppleAtomKeys
{
    /// <summary>
    /// Each constant must equal ToHex of its atom type, which means eight upper-case hex digits.
    /// </summary>
    public const string Title = "A96E616D";
    public const string Album = "A9616C62";
    public const string Artist = "A9415254";
    public const string AlbumArtist = "61415254";
    public const string Composer = "A9777274";
    public const string Genre = "A967656E";
    public const string Comment = "A9636D74";
    public const string Lyrics = "A96C7972";
    public const string Copyright = "63707274";
    public const string Grouping = "A9677270";
    public const string Day = "A9646179";
    public const string Conductor = "A9636F6E";

    /// <summary>
    /// All twelve constants, in declaration order.
    /// </summary>
    public static IReadOnlyList<string> All { get; } =
        [Title, Album, Artist, AlbumArtist, Composer, Genre, Comment, Lyrics, Copyright, Grouping, Day, Conductor];

    /// <summary>
    /// Convert.ToHexString writes two upper-case digits per byte, so a 4-byte type gives eight
    /// characters that match the constants above.
    /// </summary>
    public static string ToHex(ReadOnlySpan<byte> atomType) => Convert.ToHexString(atomType);
}

/// <summary>One text atom: its 4-byte type and its values.</summary>
public sealed class AppleAtomRow : IEquatable<AppleAtomRow>
{
    /// <summary>
    /// Defaults to an empty array, so a row built without this property can still be hashed and
    /// compared.
    /// </summary>
    public ImmutableArray<byte> AtomType { get; init; } = [];

    public ImmutableArray<string> Values { get; init; } = [];

    /// <summary>
    /// Compares the hex text ordinally. For example, "61415254" sorts before "A96E616D" because
    /// digits precede letters.
    /// </summary>
    public static int Compare(AppleAtomRow left, AppleAtomRow right) =>
        string.CompareOrdinal(AppleAtomKeys.ToHex(left.AtomType.AsSpan()), AppleAtomKeys.ToHex(right.AtomType.AsSpan()));

    /// <summary>
    /// Values compare in order and case-sensitively, so a reordered value list makes the rows
    /// unequal.
    /// </summary>
    public bool Equals(AppleAtomRow? other) =>
        other is not null && AtomType.SequenceEqual(other.AtomType) && Values.SequenceEqual(other.Values, StringComparer.Ordinal);

    public override bool Equals(object? obj) => Equals(obj as AppleAtomRow);

    /// <summary>
    /// Hashes only the atom type, which stays consistent with Equals because equal rows have equal
    /// types.
    /// </summary>
    public override int GetHashCode() => AppleAtomKeys.ToHex(AtomType.AsSpan()).GetHashCode(StringComparison.Ordinal);
}

/// <summary>The Apple tag of an MPEG-4 file as sorted atom rows.</summary>
public sealed class AppleTagData : IEquatable<AppleTagData>
{
    public ImmutableArray<AppleAtomRow> Atoms { get; init; } = [];

    public bool Equals(AppleTagData? other) => other is not null && Atoms.SequenceEqual(other.Atoms);

    public override bool Equals(object? obj) => Equals(obj as AppleTagData);

    /// <summary>
    /// The hash is the row count: equal tags have equal counts, but tags of the same size collide.
    /// </summary>
    public override int GetHashCode() => Atoms.Length;
}
