/*
 * Edits a file-size token: a unit choice and a decimal count, read from named options and written
 * back as unit then decimals.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;

/// <summary>File size token: <c>file-size:unit=auto|bytes|kb|mb|gb,decimals=0-6</c>.</summary>
internal sealed partial class FileSizeFormatTokenEditorViewModel : FormatTokenEditorViewModelBase
{
    public static IReadOnlyList<FormatTokenChoice> UnitChoices { get; } =
        [new("auto", "Automatic (with unit)"), new("bytes", "Bytes"), new("kb", "KB"), new("mb", "MB"), new("gb", "GB")];

    [ObservableProperty] private FormatTokenChoice _selectedUnit = UnitChoices[0];
    /// <summary>
    /// Stays at 0 when the args are missing or cannot be read.
    /// </summary>
    [ObservableProperty] private decimal _decimals;

    public FileSizeFormatTokenEditorViewModel(string? args)
        : base("File Size", "file-size")
    {
        if (!NamedFormatOptionsBuilder.TryParse(args, out var options))
            return;
        SelectedUnit = CounterFormatTokenEditorViewModel._Choice(UnitChoices, NamedFormatOptionsBuilder.GetString(options, "unit", "auto"));
        // Out-of-range values are pulled into 0–6, so decimals=9 shows as 6 and is then written
        // back as 6.
        Decimals = Math.Clamp(NamedFormatOptionsBuilder.GetInt(options, "decimals", 0), 0, 6);
    }

    public override string BuildInnerText() =>
        CanonicalName + ":" + NamedFormatOptionsBuilder.Join(
            ("unit", SelectedUnit.Value),
            ("decimals", NamedFormatOptionsBuilder.FormatInt((int)Decimals)));
}
