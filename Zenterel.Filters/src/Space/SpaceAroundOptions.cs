namespace Zenterel.Filters.Space;

/// <summary>
/// The trigger characters that get the word separator on both sides; with <paramref name="AlphaNumOnly"/> only on a
/// side whose neighbour is a letter or digit.
/// </summary>
public sealed record SpaceAroundOptions(string Chars, bool AlphaNumOnly);
