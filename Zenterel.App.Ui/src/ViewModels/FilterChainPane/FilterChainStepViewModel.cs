using System.Reflection;
using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.StepsGrid;
using Zenterel.Filters;
using Zenterel.Models.Filters;

namespace Zenterel.App.Ui.ViewModels.FilterChainPane;

/// <summary>
/// One row of the steps grid: the step's on/off switch, its filter (replaced by the editor on every option change)
/// and, for text filters, the "apply to" target.
/// </summary>
public sealed partial class FilterChainStepViewModel : ObservableObject
{
    [ObservableProperty]
    private bool _enabled;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ApplyToLabel), nameof(HasApplyTo), nameof(DisplayName))]
    private BaseFilter _filter;

    public FilterChainStepViewModel(FilterChainStep step)
    {
        ArgumentNullException.ThrowIfNull(step);
        _enabled = step.Enabled;
        _filter = step.Filter;
    }

    /// <summary>The palette name of the filter (its [FilterPalette] display name), else its type.</summary>
    public string DisplayName => DisplayNameOf(Filter);

    /// <summary>True when the step's target can be picked (text filters).</summary>
    public bool HasApplyTo => Filter is StringFilter;

    /// <summary>The target shown in the steps grid: the picked text target, or the fixed label of a metadata filter.</summary>
    public string ApplyToLabel => Filter switch
    {
        StringFilter text => ApplyToTargets.LabelOf(text.Target),
        IFixedApplyToFilter fixedTarget => fixedTarget.FixedApplyToLabel,
        _ => string.Empty,
    };

    /// <summary>The tree the "apply to" combo shows.</summary>
    public IReadOnlyList<ApplyToTreeNode> ApplyToTree => ApplyToTargets.Tree;

    /// <summary>The "apply to" combo's single item: the whole tree, shown in its drop-down.</summary>
    public IReadOnlyList<IReadOnlyList<ApplyToTreeNode>> ApplyToDropDown => [ApplyToTree];

    /// <summary>Applies the text filter to <paramref name="option"/>'s target.</summary>
    public void SetApplyTo(FilterTargetOption option)
    {
        ArgumentNullException.ThrowIfNull(option);
        if (Filter is StringFilter text)
        {
            Filter = text with { Target = option.Prototype };
        }
    }

    public FilterChainStep ToStep() => new(Enabled, Filter);

    public static string DisplayNameOf(BaseFilter filter) =>
        filter.GetType().GetCustomAttribute<FilterPaletteAttribute>()?.DisplayName ?? filter.Type;
}
