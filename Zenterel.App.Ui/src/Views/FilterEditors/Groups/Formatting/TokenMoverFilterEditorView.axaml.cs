/*
 * Avalonia user control whose constructor loads its paired markup before use.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Formatting;

public partial class TokenMoverFilterEditorView : UserControl
{
    public TokenMoverFilterEditorView()
    {
        InitializeComponent();
    }
}
