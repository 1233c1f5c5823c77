using Zenterel.Models.Config;

namespace Zenterel.Engine.Config;

/// <summary>
/// Gates per-dialog confirmations behind the "Don't ask again" suppression list. Callers ask before
/// showing a dialog; if the kind is in the suppression list, the UI skips the prompt and proceeds
/// with the default action.
/// </summary>
public static class ConfirmationPolicy
{
    /// <summary>
    /// This reads the live options, so a Suppress call takes effect for the next check.
    /// </summary>
    public static bool ShouldConfirm(ConfirmationKind kind) =>
        !ConfigStore.Options.SuppressedConfirmations.Contains(kind);

    public static void Suppress(ConfirmationKind kind)
    {
        var suppressed = ConfigStore.Options.SuppressedConfirmations;
        // The check keeps each kind in the list at most once, however often "Don't ask again" is
        // chosen.
        if (suppressed.Contains(kind))
            return;
        suppressed.Add(kind);
    }

    /// <summary>
    /// Every confirmation kind will prompt again.
    /// </summary>
    public static void ClearSuppressions() => ConfigStore.Options.SuppressedConfirmations.Clear();
}
