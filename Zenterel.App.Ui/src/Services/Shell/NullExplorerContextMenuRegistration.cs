/*
 * Used where Explorer is absent. It validates paths the same way as the Windows version, so bad
 * arguments fail the same way, but it writes nothing and always reports the verb as unregistered.
 */
namespace Zenterel.App.Ui.Services.Shell;

public sealed class NullExplorerContextMenuRegistration : IExplorerContextMenuRegistration
{
    public static NullExplorerContextMenuRegistration Instance { get; } = new();

    public bool IsRegistered(string exePath)
    {
        ExplorerContextMenuVerb.EnsureValidExePath(exePath);
        return false;
    }

    public void Register(string exePath)
    {
        ExplorerContextMenuVerb.EnsureValidExePath(exePath);
    }

    public void Unregister()
    {
    }
}
