using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Zenterel.App.Ui.ViewModels.FilterEditors.ImageTag;
using Zenterel.App.Ui.Views.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.ImageTag;

/// <summary>
/// Editor for the image tag setter filter. One row per image field; each row has a
/// three-state "update" checkbox plus a format text box.
/// </summary>
public partial class ImageTagSetterFilterEditorView : UserControl
{
    public ImageTagSetterFilterEditorView()
    {
        InitializeComponent();
    }
}
