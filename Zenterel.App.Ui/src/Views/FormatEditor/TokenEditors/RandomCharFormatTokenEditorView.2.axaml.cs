/*
 * Avalonia user control code-behind whose constructor loads its markup-defined layout.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FormatEditor.TokenEditors;

public partial class RandomCharFormatTokenEditorView : UserControl
{
    public RandomCharFormatTokenEditorView()
    {
        InitializeComponent();
    }
}
