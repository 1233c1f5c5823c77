using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Misc;

/// <summary>Path Mover editor (DataContext: PathMoverFilterEditorViewModel).</summary>
public partial class PathMoverFilterEditorView : UserControl
{
    public PathMoverFilterEditorView() => InitializeComponent();
}
