namespace Zenterel.Models.Media;

/// <summary>
/// The shift that moves a wrong clock's date onto the right one, in the largest whole unit (day, hour, minute or
/// second) that expresses it exactly.
/// </summary>
public sealed record TimeShiftDelta(long Amount, TimeShiftUnit Unit, DateTime AfterShift)
{
    /// <summary>The largest amount the shift editors accept.</summary>
    public const long MaxAmount = 10_000_000;

    public bool FitsAmountSpinner => Math.Abs(Amount) <= MaxAmount;

    public string StatusText => Amount == 0
        ? "Both dates are the same: no shift needed."
        : $"Shift by {Amount:+#;-#} {Unit.ToString().ToLowerInvariant()}{(Math.Abs(Amount) == 1 ? "" : "s")} to match the clocks.";

    /// <summary>The shift from <paramref name="wrong"/> to <paramref name="right"/>, to whole seconds.</summary>
    public static TimeShiftDelta From(DateTime right, DateTime wrong)
    {
        long seconds = (long)Math.Round((right - wrong).TotalSeconds);
        (long amount, TimeShiftUnit unit) = seconds % 86400 == 0 ? (seconds / 86400, TimeShiftUnit.Day)
            : seconds % 3600 == 0 ? (seconds / 3600, TimeShiftUnit.Hour)
            : seconds % 60 == 0 ? (seconds / 60, TimeShiftUnit.Minute)
            : (seconds, TimeShiftUnit.Second);
        return new TimeShiftDelta(amount, unit, wrong.AddSeconds(seconds));
    }
}
