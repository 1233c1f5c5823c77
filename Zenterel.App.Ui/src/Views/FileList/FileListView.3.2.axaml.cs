using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FileList;

/// <summary>
/// File list view. Uses <see cref="VirtualizingWrapPanel"/> for the tile layout.
/// </summary>
public partial class FileListView : UserControl
{
}
