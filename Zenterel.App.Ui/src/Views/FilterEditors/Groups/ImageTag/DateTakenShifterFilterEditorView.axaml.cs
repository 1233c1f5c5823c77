using Avalonia.Controls;
using Zenterel.App.Ui.ViewModels.FilterEditors.Groups.ImageTag;
using Avalonia.Interactivity;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.ImageTag;

/// <summary>
/// Code-behind for DateTakenShifterFilterEditorView.axaml.
/// Center-panel editor for Date Taken time shifting and match-clock building.
/// </summary>
public partial class DateTakenShifterFilterEditorView : UserControl
{
    /// <summary>
    /// Bindings expect a DateTakenShifterFilterEditorViewModel DataContext, which this constructor
    /// never sets.
    /// </summary>
    public DateTakenShifterFilterEditorView()
    {
        // Named controls such as AmountSpinner stay null until this loads the XAML.
        InitializeComponent();
    }
}
