/*
 * Code-behind for an Avalonia user control whose constructor builds its markup-defined layout.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FormatEditor.TokenEditors;

public partial class ExifFormatTokenEditorView : UserControl
{
    public ExifFormatTokenEditorView()
    {
        InitializeComponent();
    }
}
