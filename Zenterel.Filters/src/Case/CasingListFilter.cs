using System.Text.RegularExpressions;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Case;

/// <summary>
/// Gives each word found in the list the list's casing; unknown words are left unchanged. Optionally the first letter
/// of the text and after each of the item's sentence-end characters is then upper-cased.
/// </summary>
[FilterPalette(FilterGroup.Case, "Casing List")]
public sealed partial record CasingListFilter(FilterTarget Target, CasingListOptions Options, StringApplyScope Scope)
    : StringFilter(Target, Scope)
{
    public CasingListFilter()
        : this(new FileNameTarget(), new CasingListOptions([], AlwaysUppercaseSentenceStart: true), StringApplyScope.Whole)
    {
    }

    public override string Type => "CasingList";

    protected override string Transform(string text, RenameItem item)
    {
        var casing = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (string word in Options.Words.Where(word => word.Length > 0))
        {
            casing.TryAdd(word, word);
        }

        text = _Words().Replace(text, match => casing.GetValueOrDefault(match.Value, match.Value));
        return Options.AlwaysUppercaseSentenceStart ? WordCase.UpperSentenceStarts(text, item.SentenceEndChars) : text;
    }

    [GeneratedRegex(@"[\p{L}\p{N}']+")]
    private static partial Regex _Words();
}
