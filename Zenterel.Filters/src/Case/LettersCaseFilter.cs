using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Case;

/// <summary>
/// UPPER, lower, First letter up, Capitalize (each word split by the item's word separator; the skip words stay
/// lower-case except as the first word), Sentence case (sentences end at the item's sentence-end characters),
/// tOGGLE and wEiRd case.
/// </summary>
[FilterPalette(FilterGroup.Case, "Letters Case")]
public sealed record LettersCaseFilter(FilterTarget Target, LettersCaseOptions Options, StringApplyScope Scope)
    : StringFilter(Target, Scope)
{
    public LettersCaseFilter()
        : this(
            new FileNameTarget(),
            new LettersCaseOptions(LettersCaseMode.Capitalize, LettersCaseOptions.DefaultCapitalizeSkipWords, 50, FixedPlaces: false),
            StringApplyScope.Whole)
    {
    }

    public override string Type => "LettersCase";

    protected override string Transform(string text, RenameItem item) => Options.Mode switch
    {
        LettersCaseMode.UpperCase => text.ToUpperInvariant(),
        LettersCaseMode.LowerCase => text.ToLowerInvariant(),
        LettersCaseMode.FirstLetterUp => WordCase.UpperFirstLetter(text.ToLowerInvariant()),
        LettersCaseMode.Capitalize => _Capitalize(text.ToLowerInvariant(), item.WordSeparator),
        LettersCaseMode.SentenceCase => WordCase.UpperSentenceStarts(text.ToLowerInvariant(), item.SentenceEndChars),
        LettersCaseMode.InvertCase => new string([.. text.Select(c => char.IsUpper(c) ? char.ToLowerInvariant(c) : char.ToUpperInvariant(c))]),
        LettersCaseMode.WeirdCase => _Weird(text, Options.FixedPlaces ? 0 : item.Preview.RenameListIndex + 1),
        _ => text,
    };

    private string _Capitalize(string lowered, char separator)
    {
        HashSet<string> skip = new(
            Options.CapitalizeSkipWords.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries),
            StringComparer.OrdinalIgnoreCase);
        return WordCase.EachWord(lowered, separator, (word, index) =>
            index > 0 && skip.Contains(word) ? word : WordCase.UpperFirstLetter(word));
    }

    /// <summary>One draw per character position from a generator seeded by <paramref name="seed"/>.</summary>
    private string _Weird(string text, int seed)
    {
        var random = new Random(seed);
        return new string([.. text.Select(c => random.Next(100) < Options.CapitalPercent ? char.ToUpperInvariant(c) : char.ToLowerInvariant(c))]);
    }
}
