using Avalonia.Controls;
using Zenterel.App.Ui.ViewModels.RenameList;

namespace Zenterel.App.Ui.Views.RenameList;

/// <summary>
/// Modal window displayed while a rename list operation is in progress.
/// Shows status text, progress lines, a progress bar, a detail message,
/// and a Cancel button (plus an optional "Cancel and keep added" button).
/// </summary>
public partial class RenameListProgressDialog : Window
{
    public RenameListProgressDialog()
    {
        InitializeComponent();
        ModalDialogKeyboard.Attach(this);
        Closing += _OnClosing;
    }

    public RenameListProgressDialog(RenameListProgressViewModel viewModel) : this()
    {
        DataContext = viewModel;
    }

    /// <summary>
    /// Prevents closing by X button or Alt+F4 while an operation is in progress.
    /// </summary>
    private void _OnClosing(object? sender, WindowClosingEventArgs e)
    {
        // Prevent closing during busy operations — mirrors cancel behavior.
        var vm = DataContext as RenameListProgressViewModel;

        if (vm?.IsBusy == true)
        {
            e.Cancel = true; // Cancel window close
            vm.CancelCommand.Execute(null);
        }
    }
}
