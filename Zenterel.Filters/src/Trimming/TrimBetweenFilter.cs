using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Trimming;

/// <summary>
/// Deletes the inclusive 1-based range From..To, each end counted from its side; the ends are swapped when From comes
/// after To, and positions past the text are clamped ("abcdef" between 2 Left and 2 Right → "af").
/// </summary>
[FilterPalette(FilterGroup.Trimming, "Trim Between")]
public sealed record TrimBetweenFilter(FilterTarget Target, TrimBetweenFilterOptions Options, StringApplyScope Scope)
    : StringFilter(Target, Scope)
{
    public TrimBetweenFilter()
        : this(new FileNameTarget(), new TrimBetweenFilterOptions(new Position(2, Side.Left), new Position(4, Side.Left)), StringApplyScope.Whole)
    {
    }

    public override string Type => "TrimBetween";

    protected override string Transform(string text, RenameItem item)
    {
        (int start, int length) = new StringApplyScope(
            Options.From.Value, _Anchor(Options.From.Side), Options.To.Value, _Anchor(Options.To.Side)).Resolve(text.Length);
        return text.Remove(start, length);
    }

    private static StringScopeAnchor _Anchor(Side side) => side == Side.Right ? StringScopeAnchor.Right : StringScopeAnchor.Left;
}
