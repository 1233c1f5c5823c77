/*
 * Avalonia user control whose constructor loads its paired XAML layout.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Formatting;

public partial class CounterFilterEditorView : UserControl
{
	public CounterFilterEditorView()
	{
		// Named controls from the markup exist only after this call.
		this.InitializeComponent();
	}
}
