/*
 * Avalonia user control that loads its markup-defined layout when constructed.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FormatEditor.TokenEditors
{
    public partial class FileSizeFormatTokenEditorView : UserControl
    {
        public FileSizeFormatTokenEditorView()
        {
            // Builds the child controls declared in the paired axaml markup.
            InitializeComponent();
        }
    }
}
