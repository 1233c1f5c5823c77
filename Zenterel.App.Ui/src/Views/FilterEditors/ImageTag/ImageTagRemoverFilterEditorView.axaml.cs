/*
 * Avalonia user control whose constructor just builds its view from XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Zenterel.App.Ui.ViewModels;
using Zenterel.App.Ui.ViewModels.FilterEditors.ImageTag;
using Zenterel.App.Ui.Views.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.ImageTag;

public partial class ImageTagRemoverFilterEditorView : UserControl
{
    public ImageTagRemoverFilterEditorView()
    {
        // Skipping this leaves the control empty.
        InitializeComponent();
    }
}
