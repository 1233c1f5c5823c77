/*
 * Filter that collapses runs of plain spaces in the scoped text to one, using a source-generated
 * regex.
 */
using System.Text.RegularExpressions;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Space;

/// <summary>Collapses each run of spaces into one ("my   file" → "my file").</summary>
[FilterPalette(FilterGroup.Space, "Shrink Spaces")]
public sealed partial record ShrinkSpacesFilter(FilterTarget Target, StringApplyScope Scope) : StringFilter(Target, Scope)
{
    public ShrinkSpacesFilter()
        : this(new FileNameTarget(), StringApplyScope.Whole)
    {
    }

    public override string Type => "ShrinkSpaces";

    protected override string Transform(string text, RenameItem item) => _Spaces().Replace(text, " ");

    /// <summary>
    /// Matches only two or more spaces, so single spaces and tabs are untouched; "a   b" becomes "a
    /// b".
    /// </summary>
    [GeneratedRegex(" {2,}")]
    private static partial Regex _Spaces();
}
