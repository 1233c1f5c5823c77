/*
 * Three replacer matching modes: Literal, Wildcard or Regex.
 */
namespace Zenterel.Filters.Replace;

public enum ReplacerMode
{
    Literal,
    Wildcard,
    Regex
}
