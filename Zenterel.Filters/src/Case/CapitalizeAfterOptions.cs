namespace Zenterel.Filters.Case;

/// <summary>The characters after which the next letter is upper-cased.</summary>
public sealed record CapitalizeAfterOptions(string Chars);
