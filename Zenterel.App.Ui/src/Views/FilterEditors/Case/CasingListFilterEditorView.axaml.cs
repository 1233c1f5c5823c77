using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Zenterel.App.Ui.Views.FilterEditors.Case;

public class CasingListFilterEditorView : UserControl
{
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.2.0")]
    internal Avalonia.Controls.TextBox WordsBox;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.2.0")]
    internal Avalonia.Controls.Button LoadDefaultsButton;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.2.0")]
    internal Zenterel.App.Ui.Views.Controls.CompactCheckBox UppercaseSentenceInitialCheckBox;
    public CasingListFilterEditorView()
    {
        this.InitializeComponent();
    }
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.2.0")]
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }
        global::Avalonia.Controls.INameScope __nameScope = global::Avalonia.Controls.NameScopeExtensions.FindNameScope(this);
        WordsBox = __nameScope?.Find<global::Avalonia.Controls.TextBox>("WordsBox");
        LoadDefaultsButton = __nameScope?.Find<global::Avalonia.Controls.Button>("LoadDefaultsButton");
        UppercaseSentenceInitialCheckBox = __nameScope?.Find<global::Zenterel.App.Ui.Views.Controls.CompactCheckBox>("UppercaseSentenceInitialCheckBox");
    }
}
