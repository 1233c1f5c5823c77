/*
 * Avalonia user control for a format token editor; its constructor loads the paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Zenterel.App.Ui.Views.FormatEditor.TokenEditors;

public partial class DefaultFormatTokenEditorView : UserControl
{
	public DefaultFormatTokenEditorView()
	{
		// Builds the controls declared in markup; named child controls stay null until this runs.
		this.InitializeComponent();
	}
}
