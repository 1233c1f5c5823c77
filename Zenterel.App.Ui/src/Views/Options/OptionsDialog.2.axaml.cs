/*
 * Sets up the options window with modal keyboard handling and automation IDs; the view-model
 * constructor binds the data context and supplies a fallback error dialog owned by this window.
 */
using Avalonia.Automation;
using Avalonia.Controls;
using Zenterel.App.Ui.ViewModels.Options;
using Zenterel.App.Ui.Views.Controls;

namespace Zenterel.App.Ui.Views.Options;

public partial class OptionsDialog : Window
{
    public OptionsDialog()
    {
        InitializeComponent();
        ModalDialogKeyboard.Attach(this);
        AutomationProperties.SetAutomationId(Footer.AcceptButton, "ui.options-ok");
        AutomationProperties.SetAutomationId(RenameLogLimitSpinner, "ui.options-rename-log-limit");
    }

    public OptionsDialog(OptionsDialogViewModel viewModel)
        : this()
    {
        DataContext = viewModel;
        // The ??= keeps any handler the caller already set, so the modal OkMessageDialog is used
        // only when none was assigned.
        viewModel.ShowExplorerContextMenuErrorAsync ??= message =>
            new OkMessageDialog("Options", message).ShowDialog(this);
    }
}
