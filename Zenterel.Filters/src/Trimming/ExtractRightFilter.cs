/*
 * Filter that keeps only the last N characters of the scoped text.
 */
using Zenterel.Models.Filters;

namespace Zenterel.Filters.Trimming;

/// <summary>Keeps the last N characters ("holiday" with 3 → "day").</summary>
[FilterPalette(FilterGroup.Trimming, "Extract Right")]
public sealed record ExtractRightFilter(FilterTarget Target, CountFilterOptions Options, StringApplyScope Scope)
    : CountFilter(Target, Options, Scope)
{
    public ExtractRightFilter()
        : this(new FileNameTarget(), new CountFilterOptions(1), StringApplyScope.Whole)
    {
    }

    public override string Type => "ExtractRight";

    /// <summary>
    /// The count is clamped by CountFilter, so ^count stays in range; a count of 0 yields an empty
    /// string.
    /// </summary>
    protected override string Edit(string text, int count) => text[^count..];
}
