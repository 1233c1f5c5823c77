/*
 * Filter that collapses each repeated run of one chosen character into a single copy, using a
 * regex built on each call.
 */
using System.Text.RegularExpressions;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Trimming;

/// <summary>Collapses each run of two or more of the character into one ("a---b" → "a-b").</summary>
[FilterPalette(FilterGroup.Trimming, "Shrink Duplicate Characters")]
public sealed record ShrinkDuplicateCharactersFilter(FilterTarget Target, ShrinkDuplicateCharactersOptions Options, StringApplyScope Scope)
    : StringFilter(Target, Scope)
{
    public ShrinkDuplicateCharactersFilter()
        : this(new FileNameTarget(), new ShrinkDuplicateCharactersOptions('-'), StringApplyScope.Whole)
    {
    }

    public override string Type => "ShrinkDuplicateCharacters";

    protected override string Transform(string text, RenameItem item)
    {
        // Returns early instead of building a pattern for the null character.
        if (Options.Character == '\0')
        {
            return text;
        }

        string one = Options.Character.ToString();
        // The character is escaped so regex metacharacters match literally; with '.', "a...b"
        // becomes "a.b".
        return Regex.Replace(text, Regex.Escape(one) + "{2,}", one);
    }
}
