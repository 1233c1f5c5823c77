/*
 * Avalonia code-behind for a user control whose layout comes from its paired XAML markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace Zenterel.App.Ui.Views.FormatEditor.TokenEditors;

public partial class SubstrFormatTokenEditorView : UserControl
{
    public SubstrFormatTokenEditorView()
    {
        // Passing true has the generated method load that XAML when the control is constructed.
        InitializeComponent(true);
    }
}
