using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Conditions;

/// <summary>
/// Filter editor for the text condition types: compare a <c>&lt;target&gt;</c> token against a
/// value using a chosen operator.
/// </summary>
public partial class TextConditionEditorView : UserControl
{
	public TextConditionEditorView()
	{
		// Bindings are uncompiled, so DataContext property names must match the XAML.
		InitializeComponent();
	}
}
