namespace Zenterel.Filters.Case;

/// <summary>
/// How Letters Case changes the text. <paramref name="CapitalizeSkipWords"/> (comma-separated) stay lower-case in
/// Capitalize mode; <paramref name="CapitalPercent"/> is Weird Case's chance (0–100) that a letter is upper-cased, and
/// <paramref name="FixedPlaces"/> gives every file the same pattern (otherwise it follows the list index).
/// </summary>
public sealed record LettersCaseOptions(LettersCaseMode Mode, string CapitalizeSkipWords, int CapitalPercent, bool FixedPlaces)
{
    public const string DefaultCapitalizeSkipWords = "a, an, the, and, but, or, nor, of, in, on, at, to, by, for, with";
}
