using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Zenterel.App.Ui.ViewModels.About;

namespace Zenterel.App.Ui.Views.About;

/// <summary>
/// Modal form that displays environment, version, and license information.
/// </summary>
public partial class AboutDialog : Window
{
	/// <summary>
	/// Initializes a new instance of the <see cref="AboutDialog"/> class.
	/// </summary>
	public AboutDialog()
	{
		InitializeComponent();
		ModalDialogKeyboard.Attach(this);
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="AboutDialog"/> class with the specified view model.
	/// </summary>
	/// <param name="viewModel">The view model whose data is shown.</param>
	public AboutDialog(AboutDialogViewModel viewModel)
		: this()
	{
		// The compiled bindings expect an AboutDialogViewModel; the parameterless constructor
		// leaves DataContext unset, so the bound text stays empty.
		DataContext = viewModel;
	}

	/// <summary>
	/// OK is both the default and cancel button, so Enter and Escape also close the dialog here.
	/// </summary>
	private void _OnOkClick(object? sender, RoutedEventArgs e)
	{
		Close();
	}
}
