/*
 * Removes matched bracket pairs of one chosen kind from text. One pass pairs each closing bracket
 * with the latest unmatched opening one through a stack and marks positions in a flag array. A
 * second pass copies only the unmarked characters. Unmatched brackets stay, and
 * IgnoreQuotedParenthesis skips brackets between double quotes.
 */
using System.Text;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Misc;

/// <summary>
/// Which bracket pair to strip; <see cref="RemoveContents"/> takes the text between them too.
/// <see cref="IgnoreQuotedParenthesis"/> leaves brackets inside double quotes alone.
/// </summary>
public sealed record StripParenthesesOptions(
    ParenthesisType ParenthesisType = ParenthesisType.Round,
    bool RemoveContents = true,
    bool IgnoreQuotedParenthesis = false);

/// <summary>Removes matched bracket pairs (and by default what they hold); unmatched brackets stay.</summary>
[FilterPalette(FilterGroup.Misc, "Strip Parentheses")]
public sealed record StripParenthesesFilter(FilterTarget Target, StripParenthesesOptions Options, StringApplyScope Scope) : StringFilter(Target, Scope)
{
    public StripParenthesesFilter()
        : this(new FileNameTarget(), new StripParenthesesOptions(), StringApplyScope.Whole)
    {
    }

    public override string Type => "StripParentheses";

    protected override string Transform(string text, RenameItem item)
    {
        (char open, char close) = Options.ParenthesisType switch
        {
            ParenthesisType.Square => ('[', ']'),
            ParenthesisType.Curly => ('{', '}'),
            ParenthesisType.Angle => ('<', '>'),
            _ => ('(', ')'),
        };
        // Flags per character, so overlapping nested pairs can mark the same positions without
        // shifting indexes.
        var removed = new bool[text.Length];
        var opens = new Stack<int>();
        bool quoted = false;
        for (int i = 0; i < text.Length; i++)
        {
            // The quote characters themselves are kept. A quote with no partner leaves every
            // bracket after it untouched.
            if (Options.IgnoreQuotedParenthesis && text[i] == '"')
            {
                quoted = !quoted;
            }
            else if (quoted)
            {
                continue;
            }
            else if (text[i] == open)
            {
                // A closing bracket with nothing left on the stack is not matched and stays in the
                // text, as in 'a)b'.
                opens.Push(i);
            }
            else if (text[i] == close && opens.TryPop(out int start))
            {
                for (int j = start; j <= i; j++)
                {
                    // With RemoveContents, 'a(b)c' becomes 'ac'. Without it, only the two brackets
                    // go, giving 'abc'. The OR keeps marks already set by inner pairs.
                    removed[j] |= Options.RemoveContents || j == start || j == i;
                }
            }
        }

        var result = new StringBuilder(text.Length);
        for (int i = 0; i < text.Length; i++)
        {
            if (!removed[i])
            {
                result.Append(text[i]);
            }
        }

        return result.ToString();
    }
}
