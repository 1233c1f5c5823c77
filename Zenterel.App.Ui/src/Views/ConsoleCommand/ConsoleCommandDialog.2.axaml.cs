using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Zenterel.App.Ui.ViewModels.ConsoleCommand;
using Zenterel.App.Ui.Services.Session;

namespace Zenterel.App.Ui.Views.ConsoleCommand;
/// <summary>Code-behind for the command line dialog.</summary>
public partial class ConsoleCommandDialog : Window
{
    /// <summary>Initializes the dialog component tree.</summary>
    public ConsoleCommandDialog()
    {
        InitializeComponent();
        ModalDialogKeyboard.Attach(this);
        Zenterel.App.Ui.Services.Session.DialogSession.Attach(this, "consoleCommand", Zenterel.App.Ui.Services.Session.DialogGeometryMode.SizeAndPosition);
    }

    /// <summary>Initializes the dialog and binds its command view model.</summary>
    public ConsoleCommandDialog(ConsoleCommandDialogViewModel viewModel)
        : this()
    {
        ArgumentNullException.ThrowIfNull(viewModel);
        DataContext = viewModel;
    }

    /// <summary>Closes the dialog from its footer button.</summary>
    private void _OnCloseClick(object? sender, RoutedEventArgs e) => Close();
}
