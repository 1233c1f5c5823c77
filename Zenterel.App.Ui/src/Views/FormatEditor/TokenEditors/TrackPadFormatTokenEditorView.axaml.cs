/*
 * Avalonia user control whose constructor only calls InitializeComponent to build its XAML-defined
 * layout.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FormatEditor.TokenEditors;

public partial class TrackPadFormatTokenEditorView : UserControl
{
    public TrackPadFormatTokenEditorView()
    {
        InitializeComponent();
    }
}
