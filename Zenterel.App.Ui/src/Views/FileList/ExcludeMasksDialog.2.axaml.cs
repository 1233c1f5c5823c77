using Avalonia.Automation;
using Avalonia.Controls;
using Zenterel.App.Ui.Services.Session;
using Zenterel.App.Ui.ViewModels.FileList;

namespace Zenterel.App.Ui.Views.FileList;

/// <summary>
/// Code-behind for the exclude-masks modal.
/// </summary>
public partial class ExcludeMasksDialog : Window
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ExcludeMasksDialog"/> class for designer use.
    /// </summary>
    public ExcludeMasksDialog()
    {
        // Must run first so Footer exists before use.
        this.InitializeComponent();
        ModalDialogKeyboard.Attach(this);
        // Size and position are remembered under this key.
        DialogSession.Attach(this, "excludeMasks", DialogGeometryMode.SizeAndPosition);
        // The OK button is created inside the footer control rather than declared in this window's
        // markup, so its automation ID is set here.
        AutomationProperties.SetAutomationId(this.Footer.AcceptButton, "ui.exclude-masks-ok");
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ExcludeMasksDialog"/> class with a starting view model.
    /// </summary>
    /// <param name="viewModel">The exclude-masks dialog view model.</param>
    public ExcludeMasksDialog(ExcludeMasksDialogViewModel viewModel)
        : this()
    {
        this.DataContext = viewModel;
    }
}
