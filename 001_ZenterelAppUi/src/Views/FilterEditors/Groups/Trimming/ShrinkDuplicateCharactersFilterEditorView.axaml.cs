using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Markup.Xaml;
using Zenterel.App.Ui.Views.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Trimming;

public class ShrinkDuplicateCharactersFilterEditorView : UserControl
{
    /// <summary>
    /// Markup caps input at a single character; the box may also be left empty.
    /// </summary>
    internal TextBox CharacterBox;

    public ShrinkDuplicateCharactersFilterEditorView()
    {
        InitializeComponent();
    }

    [MemberNotNull(nameof(CharacterBox))]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
            AvaloniaXamlLoader.Load(this);
        CharacterBox = this.FindControl<TextBox>("CharacterBox");
    }
}
