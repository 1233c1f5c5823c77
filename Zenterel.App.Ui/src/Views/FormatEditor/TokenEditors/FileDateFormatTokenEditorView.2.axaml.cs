/*
 * Avalonia user control code-behind; constructing it loads the companion markup layout.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FormatEditor.TokenEditors;

public partial class FileDateFormatTokenEditorView : UserControl
{
    public FileDateFormatTokenEditorView()
    {
        InitializeComponent();
    }
}
