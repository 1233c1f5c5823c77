namespace Zenterel.Filters.Trimming;

/// <summary>The character whose runs are collapsed into one; '\0' (an empty box) leaves the name unchanged.</summary>
public sealed record ShrinkDuplicateCharactersOptions(char Character);
