/*
 * Code-behind for the command-line dialog: it wires keyboard handling and saved window geometry,
 * uses the given view model as data context, and closes on the Close button.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Zenterel.App.Ui.Services.Session;
using Zenterel.App.Ui.ViewModels.ConsoleCommand;

namespace Zenterel.App.Ui.Views.ConsoleCommand;

public partial class ConsoleCommandDialog : Window
{
    public ConsoleCommandDialog()
    {
        InitializeComponent();
        ModalDialogKeyboard.Attach(this);
        DialogSession.Attach(this, "consoleCommand", DialogGeometryMode.SizeAndPosition);
    }

    public ConsoleCommandDialog(ConsoleCommandDialogViewModel viewModel)
        : this()
    {
        ArgumentNullException.ThrowIfNull(viewModel);
        // The chained this() call has already wired keyboard and geometry handling before the view
        // model is assigned.
        DataContext = viewModel;
    }

    private void _OnCloseClick(object? sender, RoutedEventArgs e) => Close();
}
