/*
 * User control code-behind whose constructor only loads its paired markup.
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
