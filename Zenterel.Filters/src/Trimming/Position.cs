namespace Zenterel.Filters.Trimming;

/// <summary>A 1-based character position counted from <paramref name="Side"/> (Right: 1 is the last character).</summary>
public sealed record Position(int Value, Side Side);
