/*
 * Avalonia user control whose constructor only loads its XAML-defined layout.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Formatting;

public partial class TokenMoverFilterEditorView : UserControl
{
    public TokenMoverFilterEditorView()
    {
        InitializeComponent();
    }
}
