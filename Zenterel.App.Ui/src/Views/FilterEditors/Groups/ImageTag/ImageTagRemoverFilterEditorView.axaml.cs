/*
 * Code-behind for an Avalonia user control whose constructor only loads its XAML layout.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.ImageTag;

public partial class ImageTagRemoverFilterEditorView : UserControl
{
    public ImageTagRemoverFilterEditorView()
    {
        InitializeComponent();
    }
}
