/*
 * Filter target that declares no members, so only its type identifies it.
 */
namespace Zenterel.Models.Filters;

public sealed record FileAttributesTarget : FilterTarget;
