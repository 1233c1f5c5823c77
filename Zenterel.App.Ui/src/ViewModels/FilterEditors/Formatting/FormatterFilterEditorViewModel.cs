/*
 * Edits the template string of a FormatterFilter step. The constructor copies the filter's current
 * template into Template. After that, each change to Template builds new FormatterOptions and
 * passes an updated copy of the filter to ApplyIfChanged.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters.Formatting;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Formatting;

/// <summary>Options editor for <see cref="FormatterFilter"/>.</summary>
internal sealed partial class FormatterFilterEditorViewModel : FilterOptionsEditorViewModel
{
    public FormatterFilterEditorViewModel(FilterChainStepViewModel step)
        : base(step)
    {
        SyncFromFilter();
    }

    [ObservableProperty]
    public partial string Template { get; set; } = string.Empty;

    partial void OnTemplateChanged(string value) => _ApplyOptions();

    protected override void SyncFromFilter()
    {
        if (Step.Filter is not FormatterFilter filter)
            return;

        LoadWithoutApplying(() =>
        {
            // A null template in the stored options is shown as an empty string, so the bound
            // property never holds null.
            Template = filter.Options.Template ?? string.Empty;
        });
    }

    void _ApplyOptions()
    {
        // Returns early while IsLoading is true, so setting Template inside SyncFromFilter's
        // LoadWithoutApplying callback does not push the value back to the step.
        if (IsLoading)
            return;

        if (Step.Filter is not FormatterFilter filter)
            return;

        var updated = new FormatterOptions(Template ?? string.Empty);
        // The record copy keeps every other filter property and swaps only Options; ApplyIfChanged
        // gets both the old and the new filter.
        ApplyIfChanged(filter, filter with { Options = updated });
    }
}
