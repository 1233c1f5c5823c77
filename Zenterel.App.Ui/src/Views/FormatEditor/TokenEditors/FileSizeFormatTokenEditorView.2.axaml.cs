/*
 * Avalonia user control whose constructor loads its markup-defined layout via InitializeComponent.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FormatEditor.TokenEditors;

public partial class FileSizeFormatTokenEditorView : UserControl
{
    public FileSizeFormatTokenEditorView()
    {
        InitializeComponent();
    }
}
