/*
 * Avalonia user control whose constructor loads its markup-defined layout through
 * InitializeComponent.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Audio;

public partial class TagRemoverFilterEditorView : UserControl
{
    public TagRemoverFilterEditorView()
    {
        InitializeComponent();
    }
}
