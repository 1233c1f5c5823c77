using Avalonia.Automation;
using Avalonia.Controls;
using Zenterel.App.Ui.Services.Session;
using Zenterel.App.Ui.ViewModels.Presets;

namespace Zenterel.App.Ui.Views.Presets;

/// <summary>
/// Avalonia dialog for batch-importing curated sample presets into the preset library.
/// </summary>
public partial class ImportSamplePresetsDialog : Window {
    /// <summary>
    /// Initializes the sample preset import dialog and its compiled XAML surface.
    /// </summary>
    public ImportSamplePresetsDialog() {
        InitializeComponent(true);
        ModalDialogKeyboard.Attach(this);
        DialogSession.Attach(this, "importSamplePresets", DialogGeometryMode.SizeAndPosition);
        // Footer is assigned only by InitializeComponent, so this call must stay after it. The id
        // is set here because the accept button lives inside the footer control, not in this
        // window's markup.
        AutomationProperties.SetAutomationId(Footer.AcceptButton, "ui.import-samples-ok");
    }

    /// <summary>
    /// Initializes the dialog with its view model supplied as the AXAML data context.
    /// </summary>
    /// <param name="viewModel">The sample preset import dialog view model supplied as the data context.</param>
    public ImportSamplePresetsDialog(ImportSamplePresetsDialogViewModel viewModel)
        : this() {
        // The chained constructor has already built the controls, so the bindings resolve once
        // DataContext is set below.
        ArgumentNullException.ThrowIfNull(viewModel);
        DataContext = viewModel;
    }

    /// <summary>
    /// Selects every sample preset in the import catalog.
    /// </summary>
    /// <param name="sender">The control that raised the event.</param>
    /// <param name="e">The routed event arguments for this event.</param>
    private void _OnSelectAllClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e) {
        // Without a view model as DataContext, as with the parameterless constructor alone, the
        // click does nothing.
        if (DataContext is ImportSamplePresetsDialogViewModel viewModel) {
            viewModel.SelectAll();
        }
    }

    /// <summary>
    /// Clears every sample preset selection in the import catalog.
    /// </summary>
    /// <param name="sender">The control that raised the event.</param>
    /// <param name="e">The routed event arguments for this event.</param>
    private void _OnSelectNoneClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e) {
        if (DataContext is ImportSamplePresetsDialogViewModel viewModel) {
            viewModel.SelectNone();
        }
    }
}
