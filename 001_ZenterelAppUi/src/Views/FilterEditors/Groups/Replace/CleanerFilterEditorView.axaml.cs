using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Avalonia.Controls;
using Zenterel.App.Ui.Views.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Replace;

public class CleanerFilterEditorView : UserControl
{
    public CleanerFilterEditorView() { InitializeComponent(); }

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.2.0")]
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(
        [CompilerGenerated] bool loadXaml = true)
    {
        if (loadXaml)
        {
            Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }

        INameScope? nameScope = this.FindNameScope();

        CustomCharsBox = nameScope?.Find<TextBox>("CustomCharsBox")!;
        ReplaceWithCheckBox = nameScope?.Find<CompactCheckBox>("ReplaceWithCheckBox")!;
        ReplacementBox = nameScope?.Find<TextBox>("ReplacementBox")!;
        RemoveIllegalCharsCheckBox = nameScope?.Find<CompactCheckBox>("RemoveIllegalCharsCheckBox")!;
    }

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.2.0")]
    internal TextBox? CustomCharsBox;

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.2.0")]
    internal CompactCheckBox? ReplaceWithCheckBox;

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.2.0")]
    internal TextBox? ReplacementBox;

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.2.0")]
    internal CompactCheckBox? RemoveIllegalCharsCheckBox;
}
