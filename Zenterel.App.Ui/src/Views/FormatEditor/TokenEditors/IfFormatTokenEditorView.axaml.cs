/*
 * Avalonia user control whose layout lives entirely in its paired XAML markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace Zenterel.App.Ui.Views.FormatEditor.TokenEditors;

public partial class IfFormatTokenEditorView : UserControl
{
    public IfFormatTokenEditorView()
    {
        // Builds the child controls from that markup.
        InitializeComponent();
    }
}
