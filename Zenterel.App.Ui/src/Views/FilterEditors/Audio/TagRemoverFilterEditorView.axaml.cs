/*
 * Avalonia user control whose constructor only loads its XAML-defined layout.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Audio;

public partial class TagRemoverFilterEditorView : UserControl
{
    public TagRemoverFilterEditorView()
    {
        InitializeComponent();
    }
}
