/*
 * Edits the amount and unit of a DateTakenShifterFilter and can derive both from two photo slots.
 * Changing the amount or unit writes new options to the step's filter unless the editor is
 * loading. SyncFromFilter loads the options inside LoadWithoutApplying, so loading writes nothing
 * back. Whenever either card changes, the editor recomputes the delta between the correct date and
 * the wrong date. UseThisShift copies that pending delta into the amount and unit and applies it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.App.Ui.ViewModels.Forms;
using Zenterel.Filters.ImageTag;
using Zenterel.Models.Media;
using Zenterel.Models.Rename;
using Zenterel.Models.Tags.Image;
using Zenterel.Utils;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.ImageTag;

/// <summary>Edits <see cref="DateTakenShifterFilter"/> options.</summary>
internal sealed partial class DateTakenShifterFilterEditorViewModel : FilterOptionsEditorViewModel, IDisposable
{
    /// <summary>
    /// _ApplyOptions passes these same bounds to ClampToInt as literals, so the two places have to
    /// change together.
    /// </summary>
    public const decimal AmountMin = -10_000_000;
    public const decimal AmountMax = 10_000_000;

    /// <summary>
    /// The unit choices the view offers, in this order.
    /// </summary>
    private static readonly IReadOnlyList<TimeShiftUnit> s_Units =
    [
        TimeShiftUnit.Second, TimeShiftUnit.Minute, TimeShiftUnit.Hour,
        TimeShiftUnit.Day, TimeShiftUnit.Month, TimeShiftUnit.Year,
    ];

    /// <summary>
    /// Cleared on each refresh and set only when both cards have a date.
    /// </summary>
    private TimeShiftDelta? m_PendingDelta;

    [ObservableProperty]
    private decimal _amount = 1;

    [ObservableProperty]
    private TimeShiftUnit _selectedUnit = TimeShiftUnit.Day;

    [ObservableProperty]
    private string _statusText = string.Empty;

    [ObservableProperty]
    private string _afterShiftText = string.Empty;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(UseThisShiftCommand))]
    private bool _canUseThisShift;

    public DateTakenShifterFilterEditorViewModel(
        FilterChainStepViewModel step,
        Func<IReadOnlyList<RenameItem>>? resolveSampleRenameItems = null,
        Func<string, RenameItem?>? resolveRenameItemByFullPath = null) : base(step)
    {
        SelectedUnit = TimeShiftUnit.Day;

        // Both cards share the same resolvers, so they navigate the same sample list.
        RightCard = new DateTakenMatchClockSlotViewModel("Correct date");
        WrongCard = new DateTakenMatchClockSlotViewModel("Wrong date");
        RightCard.Configure(resolveSampleRenameItems, resolveRenameItemByFullPath);
        WrongCard.Configure(resolveSampleRenameItems, resolveRenameItemByFullPath);
        RightCard.Changed += _OnCardChanged;
        WrongCard.Changed += _OnCardChanged;

        // This runs last so the filter's stored options replace the field defaults without being
        // written back.
        SyncFromFilter();
    }

    public IReadOnlyList<TimeShiftUnit> Units => s_Units;

    public DateTakenMatchClockSlotViewModel RightCard { get; }

    public DateTakenMatchClockSlotViewModel WrongCard { get; }

    /// <summary>Call from the view when the global selection list (and slot navigators) change.</summary>
    public void RefreshRenameItems()
    {
        RightCard.RefreshRenameItems();
        WrongCard.RefreshRenameItems();
    }

    public void Dispose()
    {
        // The handlers are detached first so the cards no longer reference this editor, then their
        // thumbnails are released.
        RightCard.Changed -= _OnCardChanged;
        WrongCard.Changed -= _OnCardChanged;
        RightCard.Dispose();
        WrongCard.Dispose();
    }

    [RelayCommand(CanExecute = nameof(CanUseThisShift))]
    public void UseThisShift()
    {
        // CanUseThisShift is checked again because the method can be called directly, not only
        // through the command.
        if (m_PendingDelta is not { } delta || !CanUseThisShift)
        {
            return;
        }

        ApplyDiscreteFill(() =>
        {
            // Both values are set without triggering a per-property apply, then _ApplyOptions
            // writes them together once.
            LoadWithoutApplying(() =>
            {
                Amount = delta.Amount;
                SelectedUnit = delta.Unit;
            });
            _ApplyOptions();
        });
    }

    protected override void SyncFromFilter()
    {
        // Steps holding any other filter type are ignored.
        if (Step.Filter is not DateTakenShifterFilter filter)
        {
            return;
        }

        LoadWithoutApplying(() =>
        {
            Amount = filter.Options.Amount;
            SelectedUnit = filter.Options.Unit;
        });
    }

    private void _ApplyOptions()
    {
        // The IsLoading check stops the filter from being written back while SyncFromFilter or
        // UseThisShift is loading values.
        if (IsLoading || Step.Filter is not DateTakenShifterFilter filter)
        {
            return;
        }

        var options = new DateTakenShifterOptions(ClampToInt(Amount, -10_000_000, 10_000_000), SelectedUnit);
        // A record copy carrying the new options is passed on, and ApplyIfChanged decides whether
        // it differs.
        ApplyIfChanged(filter, filter with { Options = options });
    }

    private void _OnCardChanged(object? sender, EventArgs e) => _RefreshDelta();

    private void _RefreshDelta()
    {
        m_PendingDelta = null;

        // The correct card supplies the after date and the wrong card the before date; if either
        // date is missing, the texts are cleared and the command is disabled.
        if (RightCard.DateTaken is not { } after || WrongCard.DateTaken is not { } before)
        {
            StatusText = string.Empty;
            AfterShiftText = string.Empty;
            CanUseThisShift = false;
            return;
        }

        var delta = TimeShiftDelta.From(after, before);
        m_PendingDelta = delta;
        StatusText = delta.StatusText;
        AfterShiftText = $"After shift: {ImageTagFieldText.FormatDateTaken(delta.AfterShift)}";
        // The shift is only offered when the delta fits the amount spinner and the two cards hold
        // different files.
        CanUseThisShift = delta.FitsAmountSpinner && !_IsSameFile();
    }

    private bool _IsSameFile()
    {
        // If either card is empty, the cards cannot be the same file.
        if (!RightCard.HasFile || !WrongCard.HasFile)
        {
            return false;
        }

        return PathComparers.Os.Equals(RightCard.FullPath, WrongCard.FullPath);
    }

    /// <summary>
    /// Every user edit of the amount or unit is written straight to the filter.
    /// </summary>
    partial void OnAmountChanged(decimal value) => _ApplyOptions();

    partial void OnSelectedUnitChanged(TimeShiftUnit value) => _ApplyOptions();
}
