/*
 * Loads the dialog's markup and attaches ModalDialogKeyboard, then the overload binds a non-null
 * view model as DataContext.
 */
using System;
using Avalonia.Controls;
using Zenterel.App.Ui.ViewModels.Migration;

namespace Zenterel.App.Ui.Views.Migration;

public partial class ImportZenterel7MigrationDialog : Window
{
    public ImportZenterel7MigrationDialog()
    {
        InitializeComponent();
        ModalDialogKeyboard.Attach(this);
    }

    /// <summary>
    /// Chaining to this() runs markup loading and keyboard attachment before DataContext is set.
    /// </summary>
    public ImportZenterel7MigrationDialog(ImportZenterel7MigrationDialogViewModel viewModel) : this()
    {
        ArgumentNullException.ThrowIfNull(viewModel);
        DataContext = viewModel;
    }
}
