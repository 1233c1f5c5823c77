/*
 * Avalonia user control whose only logic is loading its XAML layout.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Replace
{
    public partial class ReplacerMatchOptionsFieldset : UserControl
    {
        public ReplacerMatchOptionsFieldset()
        {
            // Builds the child controls from the markup, so it runs before they are used.
            InitializeComponent();
        }
    }
}
