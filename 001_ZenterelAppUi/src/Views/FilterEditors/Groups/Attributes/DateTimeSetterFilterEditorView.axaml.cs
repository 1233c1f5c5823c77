using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml;
using Zenterel.App.Ui.Views.Controls;
using Zenterel.App.Ui.Views.FormatEditor;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Attributes;

public class DateTimeSetterFilterEditorView : UserControl
{
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.2.0")]
    internal ComboBox TimestampFieldCombo;

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.2.0")]
    internal CompactCheckBox SetDateCheckBox;

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.2.0")]
    internal FormatEditor.FormatEditor DateEditor;

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.2.0")]
    internal Button NowButton;

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.2.0")]
    internal CompactCheckBox SetTimeCheckBox;

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.2.0")]
    internal FormatEditor.FormatEditor TimeEditor;

    public DateTimeSetterFilterEditorView()
    {
        InitializeComponent(true);
    }

    private void _OnDateEditorLostFocus(object? sender, FocusChangedEventArgs e) =>
        (DataContext as ViewModels.FilterEditors.Groups.Attributes.DateTimeSetterFilterEditorViewModel)?.CommitDateText();

    private void _OnTimeEditorLostFocus(object? sender, FocusChangedEventArgs e) =>
        (DataContext as ViewModels.FilterEditors.Groups.Attributes.DateTimeSetterFilterEditorViewModel)?.CommitTimeText();

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.2.0")]
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
        INameScope nameScope = this.FindNameScope();
        TimestampFieldCombo = nameScope?.Find<ComboBox>("TimestampFieldCombo");
        SetDateCheckBox = nameScope?.Find<CompactCheckBox>("SetDateCheckBox");
        DateEditor = nameScope?.Find<FormatEditor.FormatEditor>("DateEditor");
        NowButton = nameScope?.Find<Button>("NowButton");
        SetTimeCheckBox = nameScope?.Find<CompactCheckBox>("SetTimeCheckBox");
        TimeEditor = nameScope?.Find<FormatEditor.FormatEditor>("TimeEditor");
    }
}
