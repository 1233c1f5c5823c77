namespace Zenterel.Filters.Space;

/// <summary>The word separator to use and the strings (for example "_" or "%20") that are turned into it.</summary>
public sealed record SpaceCharacterOptions(char SpaceChar, IReadOnlyList<string> Replacements);
