/*
 * Builds the options window with modal keyboard handling and automation IDs, then binds a view
 * model and gives it a default way to show errors.
 */
using Zenterel.App.Ui.ViewModels.Options;
using Zenterel.App.Ui.Views.Controls;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Automation;

namespace Zenterel.App.Ui.Views.Options;

public partial class OptionsDialog : Window
{
    public OptionsDialog()
    {
        InitializeComponent();
        ModalDialogKeyboard.Attach(this);
        // Footer and the spinner are set only after InitializeComponent, so these IDs must follow
        // it.
        AutomationProperties.SetAutomationId(Footer.AcceptButton, "ui.options-ok");
        AutomationProperties.SetAutomationId(RenameLogLimitSpinner, "ui.options-rename-log-limit");
    }

    public OptionsDialog(OptionsDialogViewModel viewModel)
    : this()
    {
        DataContext = viewModel;
        // The ??= keeps any handler the caller already set; only when none is set does the view
        // model get one that shows the message modally over this window.
        viewModel.ShowExplorerContextMenuErrorAsync ??= async (string message) =>
        {
            await new OkMessageDialog("Options", message).ShowDialog(this);
        };
    }
}
