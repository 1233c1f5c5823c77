using Zenterel.Models.Rename;

namespace Zenterel.Models.Filters;

/// <summary>
/// One filter of a chain: an immutable record of options that edits a <see cref="RenameItem"/>'s Preview.
/// Editors make new instances with <c>with { Options = … }</c>; compiled state (templates) is built by
/// <see cref="_Setup"/> only on the copy that <see cref="Prepare"/> returns, so stored filters compare by options.
/// </summary>
public abstract record BaseFilter
{
    /// <summary>Stable key of the filter kind (the preset files' discriminator).</summary>
    public abstract string Type { get; }

    /// <summary>Builds compiled state (formatters) from the options.</summary>
    protected virtual void _Setup()
    {
    }

    /// <summary>Applies the filter to one item; the instance must come from <see cref="Prepare"/>.</summary>
    protected internal abstract void ApplyCore(RenameItem item);

    /// <summary>A copy of this filter with its compiled state built, ready to apply to many items.</summary>
    public BaseFilter Prepare()
    {
        BaseFilter copy = this with { };
        copy._Setup();
        return copy;
    }

    /// <summary>Applies a prepared filter to one item.</summary>
    public void Apply(RenameItem item)
    {
        ArgumentNullException.ThrowIfNull(item);
        ApplyCore(item);
    }
}

/// <summary>A filter that shows a fixed "apply to" label instead of a target picker.</summary>
public interface IFixedApplyToFilter
{
    string FixedApplyToLabel { get; }
}

/// <summary>One step of a chain: a filter and whether it runs.</summary>
public sealed record FilterChainStep(bool Enabled, BaseFilter Filter);

/// <summary>The ordered steps that build every item's preview.</summary>
public sealed record FilterChain(IReadOnlyList<FilterChainStep> Steps)
{
    public static FilterChain Empty { get; } = new([]);

    /// <summary>Resets each item's preview, then runs every enabled step in order; a failing step marks the item.</summary>
    public void ApplyTo(IEnumerable<RenameItem> items)
    {
        List<RenameItem> list = [.. items];
        foreach (RenameItem item in list)
        {
            item.ClearPreview();
            item.PreviewError = null;
            if (item.Status == RenameStatus.PreviewError)
            {
                item.Status = RenameStatus.Init;
            }
        }

        foreach (FilterChainStep step in Steps.Where(s => s.Enabled))
        {
            BaseFilter prepared = step.Filter.Prepare();
            foreach (RenameItem item in list.Where(i => i.PreviewError is null))
            {
                try
                {
                    prepared.Apply(item);
                }
                catch (Exception ex)
                {
                    item.SetPreviewError(step.Filter.Type, ex);
                }
            }
        }
    }
}

/// <summary>A named, saved chain.</summary>
public sealed record FilterPreset(string Name, FilterChain Chain);
