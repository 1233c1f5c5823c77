/*
 * Two inserter origins: Beginning or End.
 */
namespace Zenterel.Filters.Formatting;

public enum InserterOrigin
{
    Beginning,
    End
}
