/*
 * Three counter positions: Prepend, Append or Replace.
 */
namespace Zenterel.Filters.Formatting;

public enum CounterPosition
{
    Prepend,
    Append,
    Replace
}
