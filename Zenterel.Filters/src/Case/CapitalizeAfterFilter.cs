/*
 * Upper-cases letters that follow chosen punctuation in the filter's text, in one left-to-right
 * pass that keeps a pending flag.
 */
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Case;

/// <summary>
/// Upper-cases the first letter that follows any listed character, past spaces and the word separator
/// ("live (acoustic)" → "live (Acoustic)").
/// </summary>
[FilterPalette(FilterGroup.Case, "Capitalize After")]
public sealed record CapitalizeAfterFilter(FilterTarget Target, CapitalizeAfterOptions Options, StringApplyScope Scope)
    : StringFilter(Target, Scope)
{
    public CapitalizeAfterFilter()
        : this(new FileNameTarget(), new CapitalizeAfterOptions(",!()[]{};-"), StringApplyScope.Whole)
    {
    }

    public override string Type => "CapitalizeAfter";

    /// <summary>
    /// A listed character sets the flag and spaces or the word separator keep it. The next letter
    /// is upper-cased and clears it, and any other character clears it too. With "-", "a-1b" stays
    /// unchanged because the digit clears the flag.
    /// </summary>
    protected override string Transform(string text, RenameItem item)
    {
        char[] chars = text.ToCharArray();
        bool pending = false;
        for (int i = 0; i < chars.Length; i++)
        {
            if (Options.Chars.Contains(chars[i]))
            {
                pending = true;
            }
            else if (pending && char.IsLetter(chars[i]))
            {
                chars[i] = char.ToUpperInvariant(chars[i]);
                pending = false;
            }
            else if (chars[i] != ' ' && chars[i] != item.WordSeparator)
            {
                pending = false;
            }
        }

        return new string(chars);
    }
}
