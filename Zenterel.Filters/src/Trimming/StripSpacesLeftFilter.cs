/*
 * Filter that removes leading spaces from the scoped text.
 */
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Trimming;

/// <summary>Removes the spaces at the start of the text.</summary>
[FilterPalette(FilterGroup.Trimming, "Strip Spaces Left")]
public sealed record StripSpacesLeftFilter(FilterTarget Target, StringApplyScope Scope) : StringFilter(Target, Scope)
{
    public StripSpacesLeftFilter()
        : this(new FileNameTarget(), StringApplyScope.Whole)
    {
    }

    public override string Type => "StripSpacesLeft";

    /// <summary>
    /// Only the plain space is trimmed; a leading tab stays, and trimming stops at it.
    /// </summary>
    protected override string Transform(string text, RenameItem item) => text.TrimStart(' ');
}
