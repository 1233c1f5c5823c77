/*
 * Avalonia view whose content comes entirely from its XAML markup.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Audio;

public partial class Id3v2FieldSetterFilterEditorView : UserControl
{
    public Id3v2FieldSetterFilterEditorView()
    {
        // Without this call the control shows nothing.
        InitializeComponent();
    }
}
