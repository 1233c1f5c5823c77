/*
 * Four parenthesis styles: Round, Square, Curly and Angle.
 */
namespace Zenterel.Filters.Misc;

public enum ParenthesisType
{
    Round,
    Square,
    Curly,
    Angle
}
