using Avalonia.Controls;
using Avalonia.Input;
using DateTimeSetterFilterEditorViewModel = Zenterel.App.Ui.ViewModels.FilterEditors.Attributes.DateTimeSetterFilterEditorViewModel;

namespace Zenterel.App.Ui.Views.FilterEditors.Attributes;

/// <summary>
/// Edits <see cref="Zenterel.Filters.Attributes.DateTimeSetterFilter"/>:
/// choose which timestamp to write, tick Date and/or Time, then type a value
/// (verbatim, or with a formatter token such as <c>&lt;exif-date&gt;</c>).
/// </summary>
public partial class DateTimeSetterFilterEditorView : UserControl
{
    public DateTimeSetterFilterEditorView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Typed date text is committed only here, on the LostFocus wired in the XAML.
    /// </summary>
    private void OnDateEditorLostFocus(object? sender, FocusChangedEventArgs e)
    {
        // With a null or different DataContext, nothing is committed and the typed text is left as
        // is.
        if (DataContext is DateTimeSetterFilterEditorViewModel vm)
            vm.CommitDateText();
    }

    private void OnTimeEditorLostFocus(object? sender, FocusChangedEventArgs e)
    {
        if (DataContext is DateTimeSetterFilterEditorViewModel vm)
            vm.CommitTimeText();
    }
}
