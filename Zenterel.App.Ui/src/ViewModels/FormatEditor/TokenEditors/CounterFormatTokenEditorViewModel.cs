/*
 * Edits a counter token. The constructor reads the named options into five bound fields, and
 * BuildInnerText writes all five back in a fixed order. A token that held only some keys therefore
 * comes back in full named form. The numbers are decimals for the number boxes and are truncated
 * to int when written.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;

/// <summary>Counter token: <c>counter:initial=1,step=1,padding=none|auto|custom,length=2,resetScope=global|folder</c>.</summary>
internal sealed partial class CounterFormatTokenEditorViewModel : FormatTokenEditorViewModelBase
{
    public static IReadOnlyList<FormatTokenChoice> PaddingChoices { get; } =
        [new("none", "None"), new("auto", "Automatic"), new("custom", "Custom length")];

    public static IReadOnlyList<FormatTokenChoice> ResetScopeChoices { get; } =
        [new("global", "Whole list"), new("folder", "Each folder")];

    [ObservableProperty] private decimal _initial = 1;
    [ObservableProperty] private decimal _step = 1;
    [ObservableProperty] private decimal _length = 2;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsLengthVisible))]
    private FormatTokenChoice _selectedPadding = PaddingChoices[0];
    [ObservableProperty] private FormatTokenChoice _selectedResetScope = ResetScopeChoices[0];

    /// <summary>Unreadable args (or the v7 positional form) keep the defaults.</summary>
    public CounterFormatTokenEditorViewModel(string? args)
        : base("Counter", "counter")
    {
        // If parsing fails, the method returns before any setter runs, so every field keeps its
        // initializer value.
        if (!NamedFormatOptionsBuilder.TryParse(args, out var options))
            return;
        Initial = NamedFormatOptionsBuilder.GetInt(options, "initial", 1);
        Step = NamedFormatOptionsBuilder.GetInt(options, "step", 1);
        Length = NamedFormatOptionsBuilder.GetInt(options, "length", 2);
        // An unknown padding value, such as "zero", falls back to the first choice, none, through
        // _Choice.
        SelectedPadding = _Choice(PaddingChoices, NamedFormatOptionsBuilder.GetString(options, "padding", "none"));
        SelectedResetScope = _Choice(ResetScopeChoices, NamedFormatOptionsBuilder.GetString(options, "resetScope", "global"));
    }

    public bool IsLengthVisible => SelectedPadding.Value == "custom";

    /// <summary>
    /// Length is written even when padding is not custom. Any fraction is dropped by the int cast,
    /// so an initial of 1.7 is written as "1".
    /// </summary>
    public override string BuildInnerText() =>
        CanonicalName + ":" + NamedFormatOptionsBuilder.Join(
            ("initial", NamedFormatOptionsBuilder.FormatInt((int)Initial)),
            ("step", NamedFormatOptionsBuilder.FormatInt((int)Step)),
            ("padding", SelectedPadding.Value),
            ("length", NamedFormatOptionsBuilder.FormatInt((int)Length)),
            ("resetScope", SelectedResetScope.Value));

    /// <summary>
    /// Shared with the other token editors. The match on Value ignores case, so "AUTO" selects the
    /// auto choice, and any value that matches nothing gives the first choice.
    /// </summary>
    internal static FormatTokenChoice _Choice(IReadOnlyList<FormatTokenChoice> choices, string value) =>
        choices.FirstOrDefault(c => string.Equals(c.Value, value, StringComparison.OrdinalIgnoreCase)) ?? choices[0];
}
