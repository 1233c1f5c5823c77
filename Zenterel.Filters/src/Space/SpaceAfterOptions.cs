namespace Zenterel.Filters.Space;

/// <summary>
/// The trigger characters that get the word separator after them; with <paramref name="AlphaNumOnly"/> only where the
/// next character is a letter or digit.
/// </summary>
public sealed record SpaceAfterOptions(string Chars, bool AlphaNumOnly);
