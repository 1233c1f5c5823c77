using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Formatting;

public class FormatterFilterEditorView : UserControl
{
	[GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.2.0")]
	internal global::Zenterel.App.Ui.Views.FormatEditor.FormatEditor TemplateEditor;

	public FormatterFilterEditorView()
	{
		InitializeComponent();
	}

	[GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.2.0")]
	[ExcludeFromCodeCoverage]
	public void InitializeComponent(bool loadXaml = true)
	{
		if (loadXaml)
		{
			AvaloniaXamlLoader.Load(this);
		}
		TemplateEditor = this.FindNameScope()?.Find<global::Zenterel.App.Ui.Views.FormatEditor.FormatEditor>("TemplateEditor");
	}
}
