using System;

using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

using Zenterel.App.Ui.Services.Session;
using Zenterel.App.Ui.ViewModels.LogDialog;

namespace Zenterel.App.Ui.Views.LogDialog;

/// <summary>
/// Resizable window that lists past rename logs and lets the user view details,
/// prepare an undo of a run, or erase a log from history.
/// </summary>
public partial class RenameLogDialog : Window
{
  public RenameLogDialog()
  {
    InitializeComponent();

    ModalDialogKeyboard.Attach(this);

    DialogSession.Attach(this, "renameLog", DialogGeometryMode.SizeAndPosition);
  }

  public RenameLogDialog(RenameLogDialogViewModel viewModel)
    : this()
  {
    ArgumentNullException.ThrowIfNull(viewModel);

    DataContext = viewModel;
    viewModel.CloseRequested = (accepted) => Close(accepted);
    viewModel.ShowErrorAsync = async (title, message) => await new OkMessageDialog(title, message).ShowDialog(this).ConfigureAwait(true);
  }

  /// <summary>
  /// Routes the Delete key press on the logs list to the Erase command, mirroring
  /// the keyboard-equivalent of the Erase button.
  /// </summary>
  private void _OnLogsListKeyDown(object? sender, KeyEventArgs e)
  {
    if (e.Key != Key.Delete)
    {
      return;
    }

    if (DataContext is not RenameLogDialogViewModel viewModel)
    {
      return;
    }

    if (!viewModel.EraseCommand.CanExecute(null))
    {
      return;
    }

    viewModel.EraseCommand.Execute(null);
    e.Handled = true;
  }
}
