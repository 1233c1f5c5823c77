/*
 * Edits a pad width for a track-number token. The canonical name comes from the caller, so the
 * editor writes back the name it was opened with.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;

/// <summary>Track-number token with a pad width: <c>xiph-track-number:width</c> (0 = no padding).</summary>
internal sealed partial class TrackPadFormatTokenEditorViewModel : FormatTokenEditorViewModelBase
{
    [ObservableProperty] private decimal _padWidth;

    public TrackPadFormatTokenEditorViewModel(string canonicalName, string? args)
        : base("Track Number", canonicalName)
    {
        // Non-numeric args keep width 0; numbers are clamped to 0–100.
        if (int.TryParse(args?.Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int width))
            PadWidth = Math.Clamp(width, 0, 100);
    }

    /// <summary>
    /// Width 0 writes the bare name, such as "xiph-track-number"; width 2 writes
    /// "xiph-track-number:2".
    /// </summary>
    public override string BuildInnerText() =>
        PadWidth <= 0 ? CanonicalName : CanonicalName + ":" + NamedFormatOptionsBuilder.FormatInt((int)PadWidth);
}
