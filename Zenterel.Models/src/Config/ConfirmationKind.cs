namespace Zenterel.Models.Config;

/// <summary>The confirmations a "Don't ask again" box can suppress (stored by name in the config file).</summary>
public enum ConfirmationKind
{
    UndoRename,
    DeletePreset,
}
