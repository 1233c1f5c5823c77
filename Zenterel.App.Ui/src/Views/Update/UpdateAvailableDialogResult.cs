namespace Zenterel.App.Ui.Views.Update;

/// <summary>How the update-available dialog was closed (closing the window counts as Later).</summary>
public enum UpdateAvailableDialogResult
{
    Later,
    Skip,
}
