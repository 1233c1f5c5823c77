using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters;

/// <summary>
/// Base of the text filters: reads the text of <see cref="Target"/> from the item's Preview, lets
/// <see cref="Transform"/> edit the part <see cref="Scope"/> selects, and writes the result back when it changed.
/// Concrete filters are built as <c>new X(target, [options,] scope)</c>.
/// </summary>
public abstract record StringFilter(FilterTarget Target, StringApplyScope Scope) : BaseFilter
{
    protected internal sealed override void ApplyCore(RenameItem item)
    {
        string text = FilterTargetText.Get(item, Target);
        string next = Scope.Apply(text, part => Transform(part, item));
        if (!string.Equals(text, next, StringComparison.Ordinal))
        {
            FilterTargetText.Set(item, Target, next);
        }
    }

    /// <summary>The edited form of <paramref name="text"/> (the scoped part of the target's text).</summary>
    protected abstract string Transform(string text, RenameItem item);
}
