using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Zenterel.App.Ui.ViewModels.FilterEditors.Attributes;

namespace Zenterel.App.Ui.Views.FilterEditors.Attributes
{
    /// <summary>
    /// Editor view for <see cref="AttributesSetterFilter"/>. Four tri-state
    /// rows (ReadOnly, Hidden, Archive, System).
    /// </summary>
    public partial class AttributesSetterFilterEditorView : UserControl
    {
        public AttributesSetterFilterEditorView()
        {
            // Loads the XAML; the four named rows and their two-way bindings exist only after this
            // call.
            InitializeComponent();
        }
    }
}
