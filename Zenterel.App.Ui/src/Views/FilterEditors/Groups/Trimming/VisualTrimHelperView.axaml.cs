using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Trimming;

/// <summary>The trim editors' sample (DataContext: VisualTrimHelperViewModel): a Rename List name before and after the step.</summary>
public partial class VisualTrimHelperView : UserControl
{
    public VisualTrimHelperView() => InitializeComponent();
}
