/*
 * Avalonia user control code-behind; its constructor only builds the view from its XAML markup.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FormatEditor.TokenEditors;

public partial class NowFormatTokenEditorView : UserControl
{
    public NowFormatTokenEditorView()
    {
        InitializeComponent();
    }
}
