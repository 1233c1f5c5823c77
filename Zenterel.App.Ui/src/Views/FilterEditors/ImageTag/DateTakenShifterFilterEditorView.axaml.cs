/*
 * Avalonia user control whose constructor only loads its markup-defined layout.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.ImageTag
{
    public partial class DateTakenShifterFilterEditorView : UserControl
    {
        public DateTakenShifterFilterEditorView()
        {
            // Builds the control tree from the paired axaml markup.
            InitializeComponent();
        }
    }
}
