/*
 * Edits a random-char token's low and high bounds as free text. Preset commands fill both bounds
 * at once with digits, upper-case letters, lower-case letters or a punctuation run.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;

/// <summary>Random character token: <c>random-char:low=0,high=9</c> (one character each; the range is inclusive).</summary>
internal sealed partial class RandomCharFormatTokenEditorViewModel : FormatTokenEditorViewModelBase
{
    [ObservableProperty] private string _low = "0";
    [ObservableProperty] private string _high = "9";

    public RandomCharFormatTokenEditorViewModel(string? args)
        : base("Random Character", "random-char")
    {
        // Unreadable or empty args keep 0 and 9.
        if (!NamedFormatOptionsBuilder.TryParse(args, out var options) || options.Count == 0)
            return;
        Low = NamedFormatOptionsBuilder.GetString(options, "low", "0");
        High = NamedFormatOptionsBuilder.GetString(options, "high", "9");
    }

    /// <summary>
    /// A null bound is written as an empty value, and Join quotes a bound the parser would
    /// otherwise split.
    /// </summary>
    public override string BuildInnerText() =>
        CanonicalName + ":" + NamedFormatOptionsBuilder.Join(("low", Low ?? string.Empty), ("high", High ?? string.Empty));

    [RelayCommand]
    private void SetDigits() => _SetRange("0", "9");

    [RelayCommand]
    private void SetUpperLetters() => _SetRange("A", "Z");

    [RelayCommand]
    private void SetLowerLetters() => _SetRange("a", "z");

    /// <summary>The ASCII punctuation run from '!' to '/'.</summary>
    [RelayCommand]
    private void SetSymbols() => _SetRange("!", "/");

    /// <summary>
    /// Each assignment raises its own change notification, and each one refreshes
    /// ResultingFormatString through the base class.
    /// </summary>
    private void _SetRange(string low, string high)
    {
        Low = low;
        High = high;
    }
}
