/*
 * Edits a filter that shifts each photo's date taken by an amount and a unit. Changes to Amount or
 * SelectedUnit build new options and copy them into the step's filter with a record `with`;
 * nothing is written while loading or when the step holds another filter type. Two slots, "Correct
 * date" and "Wrong date", share the same item resolvers. Whenever either slot changes, the delta
 * between their dates is recomputed and offered through UseThisShift, which copies it into the
 * amount and unit.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters.ImageTag;
using Zenterel.Models.Filters;
using Zenterel.Models.Media;
using Zenterel.Models.Rename;
using Zenterel.Models.Tags.Image;
using Zenterel.Utils;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.ImageTag;

internal sealed partial class DateTakenShifterFilterEditorViewModel : FilterOptionsEditorViewModel, IDisposable
{
	/// <summary>
	/// The range is symmetric around zero and is cast to int when clamping.
	/// </summary>
	public const decimal AmountMin = -TimeShiftDelta.MaxAmount;
	public const decimal AmountMax = TimeShiftDelta.MaxAmount;

	private static readonly IReadOnlyList<TimeShiftUnit> s_Units =
	[
		TimeShiftUnit.Second,
		TimeShiftUnit.Minute,
		TimeShiftUnit.Hour,
		TimeShiftUnit.Day,
		TimeShiftUnit.Month,
		TimeShiftUnit.Year,
	];

	/// <summary>
	/// Holds a delta only while both slots have a date; _RefreshDelta clears it first on every
	/// change.
	/// </summary>
	private TimeShiftDelta? _pendingDelta;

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
		Func<string, RenameItem?>? resolveRenameItemByFullPath = null)
		: base(step)
	{
		// Set through the backing field, so the generated change hook and _ApplyOptions do not run
		// during construction.
		_selectedUnit = TimeShiftUnit.Day;
		RightCard = new DateTakenMatchClockSlotViewModel("Correct date");
		WrongCard = new DateTakenMatchClockSlotViewModel("Wrong date");
		RightCard.Configure(resolveSampleRenameItems, resolveRenameItemByFullPath);
		WrongCard.Configure(resolveSampleRenameItems, resolveRenameItemByFullPath);
		// These handlers drive _RefreshDelta and are removed again in Dispose.
		RightCard.Changed += _OnCardChanged;
		WrongCard.Changed += _OnCardChanged;
		SyncFromFilter();
	}

	public IReadOnlyList<TimeShiftUnit> Units => s_Units;

	public DateTakenMatchClockSlotViewModel RightCard { get; }

	public DateTakenMatchClockSlotViewModel WrongCard { get; }

	public void RefreshRenameItems()
	{
		RightCard.RefreshRenameItems();
		WrongCard.RefreshRenameItems();
	}

	public void Dispose()
	{
		RightCard.Changed -= _OnCardChanged;
		WrongCard.Changed -= _OnCardChanged;
		RightCard.Dispose();
		WrongCard.Dispose();
	}

	[RelayCommand(CanExecute = nameof(CanUseThisShift))]
	public void UseThisShift()
	{
		// The state is checked again because the pending delta may have changed since the command
		// was enabled.
		if (_pendingDelta is null || !CanUseThisShift)
		{
			return;
		}

		// Copied to a local so the lambdas use this delta even if _pendingDelta changes later.
		var delta = _pendingDelta;
		ApplyDiscreteFill(() =>
		{
			LoadWithoutApplying(() =>
			{
				Amount = delta.Amount;
				SelectedUnit = delta.Unit;
			});
			// Builds the options from the amount and unit together, after both have been set.
			_ApplyOptions();
		});
	}

	protected override void SyncFromFilter()
	{
		// Does nothing when the step's filter is not a date-taken shifter.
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

	partial void OnAmountChanged(decimal value) => _ApplyOptions();

	partial void OnSelectedUnitChanged(TimeShiftUnit value) => _ApplyOptions();

	private void _ApplyOptions()
	{
		if (IsLoading || Step.Filter is not DateTakenShifterFilter existing)
		{
			return;
		}

		// The decimal Amount is clamped into the int range set by AmountMin and AmountMax.
		var options = new DateTakenShifterOptions(
			ClampToInt(Amount, (int)AmountMin, (int)AmountMax),
			SelectedUnit);
		var filter = existing with { Options = options };
		// ApplyIfChanged receives both the old and the new filter.
		ApplyIfChanged(existing, filter);
	}

	private void _OnCardChanged(object? sender, EventArgs e) => _RefreshDelta();

	private void _RefreshDelta()
	{
		_pendingDelta = null;
		// If either slot has no date, all delta text is cleared and the command is disabled.
		if (RightCard.DateTaken is not { } right || WrongCard.DateTaken is not { } wrong)
		{
			StatusText = string.Empty;
			AfterShiftText = string.Empty;
			CanUseThisShift = false;
			return;
		}

		var delta = Zenterel.Models.Media.TimeShiftDelta.From(right, wrong);
		_pendingDelta = delta;
		StatusText = delta.StatusText;
		AfterShiftText = "After shift: " + ImageTagFieldText.FormatDateTaken(delta.AfterShift);
		// Stays disabled when the delta does not fit the amount spinner or both slots show the
		// same file.
		CanUseThisShift = delta.FitsAmountSpinner && !_IsSameFile();
	}

	private bool _IsSameFile() =>
		RightCard.HasFile
		&& WrongCard.HasFile
		&& PathComparers.Os.Equals(RightCard.FullPath, WrongCard.FullPath);
}
