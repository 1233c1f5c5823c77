/*
 * Drops the first count characters of the targeted text by range slicing, so count must not exceed
 * the text length; the parameterless constructor targets the file name, trims one character and
 * uses the whole-string scope.
 */
using Zenterel.Models.Filters;

namespace Zenterel.Filters.Trimming;

/// <summary>Removes the first N characters ("holiday" with 3 → "iday").</summary>
[FilterPalette(FilterGroup.Trimming, "Trim Left")]
public sealed record TrimLeftFilter(FilterTarget Target, CountFilterOptions Options, StringApplyScope Scope)
    : CountFilter(Target, Options, Scope)
{
    public TrimLeftFilter()
        : this(new FileNameTarget(), new CountFilterOptions(1), StringApplyScope.Whole)
    {
    }

    public override string Type => "TrimLeft";

    protected override string Edit(string text, int count) => text[count..];
}
