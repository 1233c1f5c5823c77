/*
 * Edits a Date/Time Setter filter. Picking the timestamp field or ticking the date or time side
 * writes at once through _Apply. The two texts have no change handler and reach the filter only
 * when the view calls CommitDateText or CommitTimeText. SyncFromFilter loads everything under
 * LoadWithoutApplying so loading does not write back, and SetNow batches its writes through
 * ApplyDiscreteFill.
 */
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters.Attributes;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Attributes;

/// <summary>
/// Date/Time Setter: the timestamp to write, whether the date and/or the time is set, and their texts (a value or a
/// template). Typed text reaches the filter on <see cref="CommitDateText"/>/<see cref="CommitTimeText"/> (focus loss).
/// </summary>
internal sealed partial class DateTimeSetterFilterEditorViewModel : FilterOptionsEditorViewModel
{
    [ObservableProperty]
    private TimestampFieldChoice _selectedTimestampField = TimestampFieldChoice.All[0];

    [ObservableProperty]
    private bool _setDate;

    [ObservableProperty]
    private string _dateText = string.Empty;

    [ObservableProperty]
    private bool _setTime;

    [ObservableProperty]
    private string _timeText = string.Empty;

    public DateTimeSetterFilterEditorViewModel(FilterChainStepViewModel step) : base(step) => SyncFromFilter();

    public IReadOnlyList<TimestampFieldChoice> TimestampFields => TimestampFieldChoice.All;

    protected override void SyncFromFilter()
    {
        if (Step.Filter is not DateTimeSetterFilter filter)
        {
            return;
        }

        DateTimeSetterOptions o = filter.Options;
        LoadWithoutApplying(() =>
        {
            SelectedTimestampField = TimestampFieldChoice.For(o.TimestampField);
            SetDate = o.SetDate;
            DateText = o.Date;
            SetTime = o.SetTime;
            TimeText = o.Time;
        });
    }

    /// <summary>
    /// This is the only way a typed date reaches the filter; until it is called, DateText and the
    /// filter's date can differ.
    /// </summary>
    public void CommitDateText() => _Apply();

    public void CommitTimeText() => _Apply();

    /// <summary>"Now": today's date and/or the clock time as fixed values, for the ticked sides.</summary>
    [RelayCommand]
    private void SetNow()
    {
        DateTime now = DateTime.Now;
        // Both _Apply calls inside the fill only store the pending filter. The step is replaced
        // once afterwards with the second one, which carries both new texts. With neither side
        // ticked, nothing is stored and nothing is written.
        ApplyDiscreteFill(() =>
        {
            if (SetDate)
            {
                DateText = now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                _Apply();
            }

            if (SetTime)
            {
                // The quoted colons are literal, so with the invariant culture the text is
                // two-digit 24-hour hours, minutes and seconds whatever the user's culture.
                TimeText = now.ToString("HH':'mm':'ss", CultureInfo.InvariantCulture);
                _Apply();
            }
        });
    }

    partial void OnSelectedTimestampFieldChanged(TimestampFieldChoice value) => _Apply();

    partial void OnSetDateChanged(bool value) => _Apply();

    partial void OnSetTimeChanged(bool value) => _Apply();

    private void _Apply()
    {
        // No write happens while no timestamp field is picked; null texts are stored as empty
        // strings below.
        if (IsLoading || Step.Filter is not DateTimeSetterFilter filter || SelectedTimestampField is null)
        {
            return;
        }

        ApplyIfChanged(filter, filter with
        {
            Options = new DateTimeSetterOptions(SelectedTimestampField.Field, SetDate, DateText ?? string.Empty, SetTime, TimeText ?? string.Empty),
        });
    }
}
