/*
 * Seven named letter-case modes, from UpperCase to InvertCase.
 */
namespace Zenterel.Filters.Case;
public enum LettersCaseMode
{
    UpperCase,
    LowerCase,
    FirstLetterUp,
    WeirdCase,
    Capitalize,
    SentenceCase,
    InvertCase
}
