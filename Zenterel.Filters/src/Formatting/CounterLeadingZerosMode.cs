/*
 * Three leading-zero choices for counters: None, Automatic or Custom.
 */
namespace Zenterel.Filters.Formatting;

public enum CounterLeadingZerosMode
{
    None,
    Automatic,
    Custom
}
