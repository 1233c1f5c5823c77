/*
 * Filter that removes trailing spaces from the scoped text.
 */
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Trimming;

/// <summary>Removes the spaces at the end of the text.</summary>
[FilterPalette(FilterGroup.Trimming, "Strip Spaces Right")]
public sealed record StripSpacesRightFilter(FilterTarget Target, StringApplyScope Scope) : StringFilter(Target, Scope)
{
    public StripSpacesRightFilter()
        : this(new FileNameTarget(), StringApplyScope.Whole)
    {
    }

    public override string Type => "StripSpacesRight";

    /// <summary>
    /// Only the plain space is trimmed; a trailing tab stays, and trimming stops at it.
    /// </summary>
    protected override string Transform(string text, RenameItem item) => text.TrimEnd(' ');
}
