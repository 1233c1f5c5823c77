/*
 * Avalonia user control whose constructor loads the view's markup from its paired XAML file.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FormatEditor.TokenEditors;

public partial class FileHashFormatTokenEditorView : UserControl
{
    public FileHashFormatTokenEditorView()
    {
        InitializeComponent();
    }
}
