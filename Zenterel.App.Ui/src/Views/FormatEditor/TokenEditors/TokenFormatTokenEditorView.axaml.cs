/*
 * Avalonia user control whose constructor only loads the layout from its paired XAML markup.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FormatEditor.TokenEditors;

public partial class TokenFormatTokenEditorView : UserControl
{
    public TokenFormatTokenEditorView()
    {
        InitializeComponent();
    }
}
