/*
 * Code-behind for a user control whose content comes from its paired markup.
 */
using Avalonia.Controls;
using Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;

namespace Zenterel.App.Ui.Views.FormatEditor.TokenEditors;

public partial class Id3v2FormatTokenEditorView : UserControl
{
    public Id3v2FormatTokenEditorView()
    {
        // Builds the control tree from that markup.
        InitializeComponent();
    }
}
