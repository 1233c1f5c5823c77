/*
 * Editor view model for an if/else filter step. It holds a text condition editor and two
 * observable templates. SyncFromFilter copies the filter's options into these inside
 * LoadWithoutApplying. A change to either template, or to the condition through the callback given
 * to Bind, rebuilds IfElseOptions from all three current values and passes an updated filter copy
 * to ApplyIfChanged.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.App.Ui.ViewModels.FilterEditors.Conditions;
using Zenterel.Filters.Conditions;
using Zenterel.Filters.Formatting;
using Zenterel.Models.Filters;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Formatting;

internal sealed partial class IfElseFilterEditorViewModel : FilterOptionsEditorViewModel
{
    public IfElseFilterEditorViewModel(FilterChainStepViewModel step) : base(step)
    {
        Condition = new TextConditionEditorViewModel();
        // The callback is registered before SyncFromFilter runs, so loading the condition can
        // reach ApplyOptions, which returns early while IsLoading is true.
        Condition.Bind(ApplyOptions);
        SyncFromFilter();
    }

    public TextConditionEditorViewModel Condition { get; }

    [ObservableProperty]
    private string _thenTemplate = string.Empty;

    [ObservableProperty]
    private string _elseTemplate = string.Empty;

    protected override void SyncFromFilter()
    {
        if (Step.Filter is not IfElseFilter filter)
        {
            return;
        }

        LoadWithoutApplying(() =>
        {
            // If the stored condition is not a TextCondition, the editor keeps its prior state.
            // The next apply then writes Condition.ToCondition() in its place.
            if (filter.Options.Condition is TextCondition text)
            {
                Condition.Load(text);
            }
            ThenTemplate = filter.Options.ThenTemplate ?? string.Empty;
            ElseTemplate = filter.Options.ElseTemplate ?? string.Empty;
        });
    }

    private void ApplyOptions()
    {
        if (IsLoading || Step.Filter is not IfElseFilter filter)
        {
            return;
        }

        // Null templates become empty strings. Editing one field still rewrites the whole options
        // record.
        var options = new IfElseOptions(Condition.ToCondition(), ThenTemplate ?? string.Empty, ElseTemplate ?? string.Empty);
        ApplyIfChanged(filter, filter with { Options = options });
    }

    partial void OnThenTemplateChanged(string value)
    {
        ApplyOptions();
    }

    partial void OnElseTemplateChanged(string value)
    {
        ApplyOptions();
    }
}
