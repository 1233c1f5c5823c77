using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Formatting;

// The name generator writes TemplateEditor and InitializeComponent (a pasted copy of its output stood here).
public partial class FormatterFilterEditorView : UserControl
{
	public FormatterFilterEditorView()
	{
		InitializeComponent();
	}
}
