/*
 * Shows a migration result in a modal window, converting a raw result into a display object that
 * becomes the data context; OK closes the window.
 */
using Zenterel.App.Ui.ViewModels.Migration;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Zenterel.Engine.Migration;

namespace Zenterel.App.Ui.Views.Migration;

public partial class ImportZenterel7ResultDialog : Window
{
    public ImportZenterel7ResultDialog()
    {
        InitializeComponent();
        ModalDialogKeyboard.Attach(this);
    }

    public ImportZenterel7ResultDialog(Zenterel7MigrationResult result)
        : this(ImportZenterel7ResultDisplay.From(result))
    {
    }

    public ImportZenterel7ResultDialog(ImportZenterel7ResultDisplay display)
        : this()
    {
        // Runs after the parameterless constructor, so a null display throws only once the window
        // is already built.
        ArgumentNullException.ThrowIfNull(display);
        DataContext = display;
    }

    private void OnOkClick(object? sender, RoutedEventArgs e) => Close();
}
