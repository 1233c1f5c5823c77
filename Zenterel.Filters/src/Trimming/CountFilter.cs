using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Trimming;

/// <summary>
/// Base of Extract/Trim Left/Right: keeps or removes <see cref="CountFilterOptions.Count"/> characters at one end
/// (a negative count counts as 0, a count past the length as the whole text).
/// </summary>
public abstract record CountFilter(FilterTarget Target, CountFilterOptions Options, StringApplyScope Scope)
    : StringFilter(Target, Scope), ICountOptionsFilter
{
    public BaseFilter WithOptions(CountFilterOptions options) => this with { Options = options };

    protected sealed override string Transform(string text, RenameItem item) =>
        Edit(text, Math.Clamp(Options.Count, 0, text.Length));

    /// <summary>The text after keeping or removing <paramref name="count"/> (0..length) characters.</summary>
    protected abstract string Edit(string text, int count);
}
