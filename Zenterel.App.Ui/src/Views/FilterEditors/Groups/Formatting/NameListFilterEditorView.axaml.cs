using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Formatting;

/// <summary>Name List editor (DataContext: NameListFilterEditorViewModel).</summary>
public partial class NameListFilterEditorView : UserControl
{
    public NameListFilterEditorView() => InitializeComponent();
}
