/*
 * Avalonia user control whose behavior and layout come entirely from its paired XAML markup.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FormatEditor.TokenEditors;

public partial class Id3v2FormatTokenEditorView : UserControl
{
    public Id3v2FormatTokenEditorView()
    {
        // Loads the XAML layout; without it the control renders empty.
        InitializeComponent();
    }
}
