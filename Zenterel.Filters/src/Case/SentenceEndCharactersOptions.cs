namespace Zenterel.Filters.Case;

/// <summary>The characters that end a sentence for the later Sentence case and Casing List steps.</summary>
public sealed record SentenceEndCharactersOptions(string Chars);
