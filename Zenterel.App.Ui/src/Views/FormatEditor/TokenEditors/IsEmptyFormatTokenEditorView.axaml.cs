/*
 * Avalonia user control with no logic of its own; its XAML markup defines the view.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace Zenterel.App.Ui.Views.FormatEditor.TokenEditors;

public partial class IsEmptyFormatTokenEditorView : UserControl
{
    public IsEmptyFormatTokenEditorView()
    {
        // Loads the markup so its controls exist before use.
        InitializeComponent();
    }
}
