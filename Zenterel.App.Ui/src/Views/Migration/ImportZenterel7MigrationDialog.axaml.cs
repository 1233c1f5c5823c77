/*
 * Avalonia dialog window; the parameterless constructor loads its markup and attaches modal
 * keyboard handling, and the view-model constructor chains to it before binding.
 */
using Avalonia.Controls;
using Zenterel.App.Ui.ViewModels.Migration;
using Zenterel.App.Ui.Views.Shell;

namespace Zenterel.App.Ui.Views.Migration;

public partial class ImportZenterel7MigrationDialog : Window {

	public ImportZenterel7MigrationDialog() {
		this.InitializeComponent();
		ModalDialogKeyboard.Attach(this);
	}

	/// <summary>
	/// Chaining through this() gives both constructors the same setup, and a null view model throws
	/// before DataContext is set.
	/// </summary>
	public ImportZenterel7MigrationDialog(ImportZenterel7MigrationDialogViewModel viewModel) : this() {
		ArgumentNullException.ThrowIfNull(viewModel);
		DataContext = viewModel;
	}
}
