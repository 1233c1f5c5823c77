/*
 * Drops the last count characters with the from-end slice [..^count], so count must not exceed the
 * text length; the parameterless constructor targets the file name, trims one character and uses
 * the whole-string scope.
 */
using Zenterel.Models.Filters;

namespace Zenterel.Filters.Trimming;

/// <summary>Removes the last N characters ("holiday" with 3 → "holi").</summary>
[FilterPalette(FilterGroup.Trimming, "Trim Right")]
public sealed record TrimRightFilter(FilterTarget Target, CountFilterOptions Options, StringApplyScope Scope)
    : CountFilter(Target, Options, Scope)
{
    public TrimRightFilter()
        : this(new FileNameTarget(), new CountFilterOptions(1), StringApplyScope.Whole)
    {
    }

    public override string Type => "TrimRight";

    protected override string Edit(string text, int count) => text[..^count];
}
