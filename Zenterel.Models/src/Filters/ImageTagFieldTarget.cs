/*
 * Image overlay target holding a typed ImageTagField, which it stores as given with no
 * canonicalization.
 */
using Zenterel.Models.Tags.Image;

namespace Zenterel.Models.Filters;

public sealed record ImageTagFieldTarget(ImageTagField Field) : FilterTarget, IImageOverlayFilterTarget;
