/*
 * Forwards focus loss from the date and time editors to the bound view model, which commits the
 * typed text as the value.
 */
using Avalonia.Controls;
using Avalonia.Input;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Attributes;

/// <summary>
/// Edits <see cref="Zenterel.Filters.Attributes.DateTimeSetterFilter"/>: typed date and time texts are committed on
/// focus loss.
/// </summary>
public partial class DateTimeSetterFilterEditorView : UserControl
{
    public DateTimeSetterFilterEditorView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// A DataContext of any other type, or null, makes the cast yield null, so nothing is
    /// committed.
    /// </summary>
    private void _OnDateEditorLostFocus(object? sender, FocusChangedEventArgs e) =>
        (DataContext as ViewModels.FilterEditors.Groups.Attributes.DateTimeSetterFilterEditorViewModel)?.CommitDateText();

    private void _OnTimeEditorLostFocus(object? sender, FocusChangedEventArgs e) =>
        (DataContext as ViewModels.FilterEditors.Groups.Attributes.DateTimeSetterFilterEditorViewModel)?.CommitTimeText();
}
