using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FormatEditor.TokenEditors;

/// <summary>
/// Editor for the parent folder token: a numeric level from 1 to 99.
/// </summary>
public partial class ParentFolderFormatTokenEditorView : UserControl
{
    /// <summary>
    /// The markup's numeric control enforces the 1–99 range, not this class.
    /// </summary>
    public ParentFolderFormatTokenEditorView()
    {
        InitializeComponent();
    }
}
