using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors;

/// <summary>The Filter Editor pane (DataContext: FilterEditorViewModel).</summary>
public partial class FilterEditorView : UserControl
{
    public FilterEditorView()
    {
        InitializeComponent();
    }
}
