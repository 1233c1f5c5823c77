/*
 * Dialog window whose constructor loads its markup, attaches keyboard and session helpers and tags
 * the accept button; the second constructor also sets a view model.
 */
using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Zenterel.App.Ui.Services.Session;
using Zenterel.App.Ui.ViewModels.FileList;

namespace Zenterel.App.Ui.Views.FileList;

public partial class ExcludeMasksDialog : Window
{
    public ExcludeMasksDialog() { InitializeComponent(true); ModalDialogKeyboard.Attach(this); DialogSession.Attach(this, "excludeMasks", DialogGeometryMode.SizeAndPosition); AutomationProperties.SetAutomationId(Footer.AcceptButton, "ui.exclude-masks-ok"); }

    /// <summary>
    /// Chaining to this() runs that setup before DataContext is assigned.
    /// </summary>
    public ExcludeMasksDialog(ExcludeMasksDialogViewModel viewModel) : this()
    {
        DataContext = viewModel;
    }
}
