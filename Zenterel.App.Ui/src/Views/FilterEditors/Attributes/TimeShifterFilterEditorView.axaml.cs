using Avalonia.Controls;
using Zenterel.App.Ui.ViewModels.FilterEditors.Attributes;

namespace Zenterel.App.Ui.Views.FilterEditors.Attributes;

/// <summary>Code-behind for the Time Shifter filter editor.</summary>
public partial class TimeShifterFilterEditorView : UserControl
{
    public TimeShifterFilterEditorView()
    {
        // Loads the XAML, whose compiled bindings expect a TimeShifterFilterEditorViewModel
        // DataContext.
        this.InitializeComponent();
    }
}
