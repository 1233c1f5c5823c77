/*
 * Avalonia user control code-behind whose constructor only loads the layout defined in its XAML
 * markup.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FormatEditor.TokenEditors;

public partial class LogicCompareFormatTokenEditorView : UserControl
{
    public LogicCompareFormatTokenEditorView()
    {
        InitializeComponent();
    }
}
