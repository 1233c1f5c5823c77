/*
 * Avalonia user control whose constructor only loads its paired XAML layout through
 * InitializeComponent.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FormatEditor.TokenEditors;

public partial class ParentFolderFormatTokenEditorView : UserControl
{
    public ParentFolderFormatTokenEditorView() => InitializeComponent();
}
