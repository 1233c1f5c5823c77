using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.Filters.Conditions;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Conditions;

/// <summary>
/// ViewModel for the text-condition editor opened from the
/// condition DataGrid inside PaneFilters. Owns one observable
/// property per <c>Zenterel.Filters.Conditions.TextCondition</c>
/// property; the <see cref="ToCondition"/> round-trips into a
/// fresh instance rather than mutating the caller's.
/// </summary>
/// <remarks>
/// Changes invoke the callback registered through
/// <see cref="Bind"/> for immediate grid refresh without
/// waiting for the dialog's OK.
/// </remarks>
internal sealed partial class TextConditionEditorViewModel : ObservableObject
{
    private const string DefaultValue = "<file-extension>";

    /// <summary>
    /// Null until Bind runs; edits made before then are not reported.
    /// </summary>
    private Action? _onChanged;
    /// <summary>
    /// True only inside Load, so its four assignments do not fire the change callback once per
    /// field.
    /// </summary>
    private bool _isLoading;

    [ObservableProperty]
    private string _value = string.Empty;

    [ObservableProperty]
    private TextConditionTestChoice _selectedTest = TextConditionTestChoice.Equal;

    [ObservableProperty]
    private string _compare = string.Empty;

    [ObservableProperty]
    private bool _caseSensitive;

    /// <summary>
    /// Setting the property runs OnValueChanged, but _onChanged is still null here, so nothing is
    /// reported.
    /// </summary>
    public TextConditionEditorViewModel()
    {
        // Pre-populated with the spec's defaults so a fresh
        // "Add Condition" tick has something meaningful in the
        // editor before the user types.
        Value = DefaultValue;
    }

    /// <summary>
    /// All available tests in spec order; drives the editor's
    /// test combo box.
    /// </summary>
    public IReadOnlyList<TextConditionTestChoice> Tests =>
        TextConditionTestChoice.All;

    /// <summary>
    /// True when the selected test takes a comparison argument;
    /// drives the editor's show / hide of the Compare TextBox.
    /// </summary>
    public bool ShowsCompare => SelectedTest.NeedsCompare;

    /// <summary>
    /// Hooks <paramref name="onChanged"/> so editor edits push
    /// the new state into the grid row's backing condition.
    /// </summary>
    public void Bind(Action onChanged)
    {
        _onChanged = onChanged;
    }

    /// <summary>
    /// Restores all observable properties from a loaded model
    /// without raising the change callback.
    /// </summary>
    public void Load(TextCondition condition)
    {
        ArgumentNullException.ThrowIfNull(condition);
        _isLoading = true;
        // The finally block clears the flag even if a setter throws; otherwise every later edit
        // would be silently dropped.
        try
        {
            Value = condition.Value;
            // For falls back to Equal when the loaded test has no listed choice, so an unknown
            // test loads as "equals".
            SelectedTest = TextConditionTestChoice.For(condition.Test);
            Compare = condition.Compare;
            CaseSensitive = condition.CaseSensitive;
        }
        finally
        {
            _isLoading = false;
        }
    }

    /// <summary>
    /// Composes a fresh <see cref="TextCondition"/> from the
    /// current properties without mutating the caller's
    /// instance.
    /// </summary>
    public TextCondition ToCondition()
    {
        // The coalescing keeps the new condition's text non-null even if a binding has written
        // null into Value or Compare.
        return new TextCondition(
            Value ?? string.Empty,
            SelectedTest.Test,
            Compare ?? string.Empty,
            CaseSensitive);
    }

    private void _NotifyChanged()
    {
        if (_isLoading)
        {
            return;
        }

        _onChanged?.Invoke();
    }

    partial void OnValueChanged(string value) => _NotifyChanged();

    partial void OnSelectedTestChanged(TextConditionTestChoice value)
    {
        // ShowsCompare is computed from SelectedTest and has no backing field, so its change must
        // be raised here to show or hide the Compare box.
        OnPropertyChanged(nameof(ShowsCompare));
        _NotifyChanged();
    }

    partial void OnCompareChanged(string value) => _NotifyChanged();

    partial void OnCaseSensitiveChanged(bool value) => _NotifyChanged();
}
