/*
 * Avalonia user control whose code-behind only loads its markup-defined layout.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Replace;

/// <summary>Cleaner editor (DataContext: CleanerFilterEditorViewModel).</summary>
public partial class CleanerFilterEditorView : UserControl
{
    /// <summary>
    /// InitializeComponent builds the visual tree from the paired markup file.
    /// </summary>
    public CleanerFilterEditorView() { InitializeComponent(); }
}
