/*
 * Three-way choice for an attribute value: Set, Clear or Keep.
 */
namespace Zenterel.Filters.Attributes;

public enum AttributeTriState
{
    Set,
    Clear,
    Keep
}
