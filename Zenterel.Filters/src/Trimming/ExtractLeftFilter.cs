/*
 * Filter that keeps only the first N characters of the scoped text.
 */
using Zenterel.Models.Filters;

namespace Zenterel.Filters.Trimming;

/// <summary>Keeps the first N characters ("holiday" with 3 → "hol").</summary>
[FilterPalette(FilterGroup.Trimming, "Extract Left")]
public sealed record ExtractLeftFilter(FilterTarget Target, CountFilterOptions Options, StringApplyScope Scope)
    : CountFilter(Target, Options, Scope)
{
    public ExtractLeftFilter()
        : this(new FileNameTarget(), new CountFilterOptions(1), StringApplyScope.Whole)
    {
    }

    public override string Type => "ExtractLeft";

    /// <summary>
    /// CountFilter has already clamped count to 0..length, so the slice never throws; 0 gives an
    /// empty string.
    /// </summary>
    protected override string Edit(string text, int count) => text[..count];
}
