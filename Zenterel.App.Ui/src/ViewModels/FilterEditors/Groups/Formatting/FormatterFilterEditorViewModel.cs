/*
 * Editor view model for a formatter filter step. It loads the filter's template into the
 * observable Template property. Each later change to Template builds new FormatterOptions and
 * passes an updated copy of the filter to ApplyIfChanged. ApplyOptions does nothing while
 * IsLoading is true, or when the step's filter is not a FormatterFilter.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.App.Ui.ViewModels.FilterEditors.Conditions;
using Zenterel.Filters.Conditions;
using Zenterel.Filters.Formatting;
using Zenterel.Models.Filters;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Formatting;

internal sealed partial class FormatterFilterEditorViewModel : FilterOptionsEditorViewModel
{
    public FormatterFilterEditorViewModel(FilterChainStepViewModel step) : base(step)
    {
        // Syncs at once so Template shows the step's current options from the start.
        SyncFromFilter();
    }

    [ObservableProperty]
    private string _template = string.Empty;

    protected override void SyncFromFilter()
    {
        // For any other filter type, Template keeps its previous value.
        if (Step.Filter is not FormatterFilter filter)
        {
            return;
        }

        LoadWithoutApplying(() =>
        {
            Template = filter.Options.Template ?? string.Empty;
        });
    }

    private void ApplyOptions()
    {
        if (IsLoading || Step.Filter is not FormatterFilter filter)
        {
            return;
        }

        var options = new FormatterOptions(Template ?? string.Empty);
        // The record `with` copy leaves the original filter untouched. ApplyIfChanged receives
        // both the old and the new filter.
        ApplyIfChanged(filter, filter with { Options = options });
    }

    /// <summary>
    /// The generated setter calls this only when the new value differs from the old one.
    /// </summary>
    partial void OnTemplateChanged(string value)
    {
        ApplyOptions();
    }
}
