using System.Text.RegularExpressions;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Misc;

/// <summary>
/// Digit groups are padded with leading zeros to <see cref="Width"/>; with <see cref="RemoveExtraZeros"/> surplus
/// leading zeros go first (never digits past the width). <see cref="WholeWordOnly"/> skips groups touching a letter.
/// At most <see cref="MaxCount"/> groups change, left to right (0 = all); groups already right do not count.
/// </summary>
public sealed record FixLeadingZerosOptions(int Width, int MaxCount, bool RemoveExtraZeros, bool WholeWordOnly);

/// <summary>Pads (or trims) the leading zeros of the numbers in the target's text.</summary>
[FilterPalette(FilterGroup.Misc, "Fix Leading Zeros")]
public sealed partial record FixLeadingZerosFilter(FilterTarget Target, FixLeadingZerosOptions Options, StringApplyScope Scope) : StringFilter(Target, Scope)
{
    public FixLeadingZerosFilter()
        : this(new FileNameTarget(), new FixLeadingZerosOptions(Width: 3, MaxCount: 0, RemoveExtraZeros: false, WholeWordOnly: false), StringApplyScope.Whole)
    {
    }

    public override string Type => "FixLeadingZeros";

    [GeneratedRegex("[0-9]+")]
    private static partial Regex DigitGroups();

    protected override string Transform(string text, RenameItem item)
    {
        int changed = 0;
        return DigitGroups().Replace(text, match =>
        {
            bool touchesLetter = (match.Index > 0 && char.IsLetter(text[match.Index - 1]))
                || (match.Index + match.Length < text.Length && char.IsLetter(text[match.Index + match.Length]));
            if ((Options.WholeWordOnly && touchesLetter) || (Options.MaxCount > 0 && changed >= Options.MaxCount))
            {
                return match.Value;
            }

            string digits = match.Value;
            if (Options.RemoveExtraZeros)
            {
                int surplus = 0;
                while (digits.Length - surplus > Math.Max(1, Options.Width) && digits[surplus] == '0')
                {
                    surplus++;
                }

                digits = digits[surplus..];
            }

            digits = digits.PadLeft(Math.Max(0, Options.Width), '0');
            if (digits != match.Value)
            {
                changed++;
            }

            return digits;
        });
    }
}
