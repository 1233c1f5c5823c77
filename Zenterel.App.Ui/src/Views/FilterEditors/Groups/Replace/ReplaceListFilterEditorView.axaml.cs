/*
 * Avalonia user control whose constructor only loads its XAML-defined layout.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Replace;

public partial class ReplaceListFilterEditorView : UserControl
{
	public ReplaceListFilterEditorView()
	{
		InitializeComponent();
	}
}
