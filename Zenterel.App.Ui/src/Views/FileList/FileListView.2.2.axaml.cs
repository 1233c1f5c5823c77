using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FileList;

public partial class FileListView : UserControl
{
}
