using Avalonia.Controls;
using Zenterel.App.Ui.ViewModels.Update;

namespace Zenterel.App.Ui.Views.Update;

/// <summary>
/// Hosts the update notice. Passing a view model closes the dialog with
/// Later or Skip when the view model raises the matching request.
/// </summary>
public partial class UpdateAvailableDialog : Window
{
    public UpdateAvailableDialog()
    {
        InitializeComponent();
        ModalDialogKeyboard.Attach(this);
    }

    public UpdateAvailableDialog(UpdateAvailableDialogViewModel viewModel) : this()
    {
        ArgumentNullException.ThrowIfNull(viewModel);
        DataContext = viewModel;
        viewModel.LaterRequested += (_, _) => Close(UpdateAvailableDialogResult.Later);
        viewModel.SkipRequested += (_, _) => Close(UpdateAvailableDialogResult.Skip);
    }
}
