/*
 * Avalonia user control whose behavior and layout come entirely from its paired XAML markup.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FormatEditor.TokenEditors;

public partial class GeoNearbyFormatTokenEditorView : UserControl
{
    public GeoNearbyFormatTokenEditorView()
    {
        // Loads the XAML layout; without it the control renders empty.
        InitializeComponent();
    }
}
