/*
 * Avalonia user control whose content comes entirely from its paired markup file.
 */
namespace Zenterel.App.Ui.Views.FilterEditors.Misc;

using Avalonia.Controls;

public partial class StripParenthesesFilterEditorView : UserControl
{
    public StripParenthesesFilterEditorView()
    {
        // Without this call the declared controls are never loaded, leaving the view empty.
        this.InitializeComponent();
    }
}
