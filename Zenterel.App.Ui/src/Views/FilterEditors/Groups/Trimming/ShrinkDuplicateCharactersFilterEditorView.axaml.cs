/*
 * A user control with no state or logic of its own; its constructor only loads the layout from its
 * paired markup through InitializeComponent.
 */
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Markup.Xaml;
using Zenterel.App.Ui.Views.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Trimming;

public partial class ShrinkDuplicateCharactersFilterEditorView : UserControl
{
    public ShrinkDuplicateCharactersFilterEditorView()
    {
        InitializeComponent();
    }
}
