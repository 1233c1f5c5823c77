/*
 * Window that binds a view model as its data context and closes itself when that view model raises
 * CloseRequested; both constructors build the controls and attach modal keyboard handling.
 */
using Avalonia.Input;
using Zenterel.App.Ui.ViewModels.Update;
using System;

namespace Zenterel.App.Ui.Views.Update;

public partial class UpdateStoreManagedDialog : Avalonia.Controls.Window
{
    public UpdateStoreManagedDialog()
    {
        InitializeComponent();
        ModalDialogKeyboard.Attach(this);
    }

    public UpdateStoreManagedDialog(UpdateStoreManagedDialogViewModel viewModel)
        : this()
    {
        ArgumentNullException.ThrowIfNull(viewModel);

        DataContext = viewModel;
        // Any CloseRequested raise closes this window, whatever its sender or arguments.
        viewModel.CloseRequested += (_, _) => Close();
    }
}
