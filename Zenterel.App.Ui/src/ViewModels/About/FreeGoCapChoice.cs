namespace Zenterel.App.Ui.ViewModels.About;

/// <summary>What the user chose in the Free GO cap dialog; closing it without a button leaves <see cref="Dismiss"/>.</summary>
public enum FreeGoCapChoice
{
    Dismiss,
    UnlockPro,
}
