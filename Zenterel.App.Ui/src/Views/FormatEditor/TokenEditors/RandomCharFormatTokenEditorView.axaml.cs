/*
 * Avalonia user control; construction just loads its XAML-defined layout via InitializeComponent,
 * adding no logic.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FormatEditor.TokenEditors;

public partial class RandomCharFormatTokenEditorView : UserControl
{
    public RandomCharFormatTokenEditorView() => InitializeComponent();
}
