/*
 * Code-behind for an Avalonia user control whose constructor only loads its paired AXAML layout.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Formatting;

public partial class InserterFilterEditorView : UserControl
{
	public InserterFilterEditorView()
	{
		InitializeComponent();
	}
}
