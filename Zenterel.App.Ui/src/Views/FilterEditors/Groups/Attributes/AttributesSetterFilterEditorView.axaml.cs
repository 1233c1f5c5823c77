using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Attributes;

/// <summary>
/// Editor for an <see cref="AttributesSetterFilter"/>: four
/// <see cref="AttributeTriStateRow"/>s, one per attribute.
/// </summary>
public partial class AttributesSetterFilterEditorView : UserControl
{
    public AttributesSetterFilterEditorView()
    {
        // Loads the four rows, whose compiled bindings expect an AttributesSetterFilterEditorViewModel
        // DataContext.
        this.InitializeComponent();
    }
}
