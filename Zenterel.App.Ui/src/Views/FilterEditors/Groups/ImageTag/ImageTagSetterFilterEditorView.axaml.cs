using Avalonia.Controls;
using Zenterel.App.Ui.ViewModels.FilterEditors.Groups.ImageTag;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.ImageTag;

public partial class ImageTagSetterFilterEditorView : UserControl
{
    /// <summary>Per-field UI uses <see cref="ImageTagSetterFieldRowViewModel"/> (tri-state + constrained editing).</summary>
    public ImageTagSetterFilterEditorView()
    {
        // Loads the paired .axaml markup; without it the view has no controls or bindings.
        InitializeComponent();
    }
}
