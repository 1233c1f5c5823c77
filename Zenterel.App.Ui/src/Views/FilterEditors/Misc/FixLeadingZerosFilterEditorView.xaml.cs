/*
 * Avalonia user control whose constructor does nothing but build the layout declared in its paired
 * XAML markup.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Misc
{
    public partial class FixLeadingZerosFilterEditorView : UserControl
    {
        public FixLeadingZerosFilterEditorView()
        {
            InitializeComponent();
        }
    }
}
