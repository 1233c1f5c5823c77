/*
 * Two sides for trimming: Left or Right.
 */
namespace Zenterel.Filters.Trimming;

public enum Side
{
    Left,
    Right
}
