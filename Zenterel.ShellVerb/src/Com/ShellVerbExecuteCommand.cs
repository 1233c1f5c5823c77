/*
 * COM object that Explorer activates for the verb, reachable both as a drop target and as an
 * Explorer command. Drop and Invoke share one launch path: shell items are read as file-system
 * paths, empty ones are dropped, the rest go into a temporary list file, and the external
 * executable is started with it. Only the first such call on an object does any work, and it then
 * asks the host to exit.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using System.Runtime.Versioning;

namespace Zenterel.ShellVerb.Com;

[SupportedOSPlatform("windows")]
[GeneratedComClass]
[Guid("87012E86-BC62-4E7F-85FD-3E093F62BDB4")]
internal sealed partial class ShellVerbExecuteCommand : IDropTarget, IExplorerCommand {
    private const uint ExpCmdStateEnabled = 0;
    private const uint ExpCmdFlagsDefault = 0;
    private const int ENotImpl = unchecked((int)0x80004001);
    private readonly ShellVerbHostLifetime _lifetime;
    private bool _invoked;

    public ShellVerbExecuteCommand(ShellVerbHostLifetime lifetime) {
        _lifetime = lifetime;
    }

    public void DragEnter(nint pDataObj, uint grfKeyState, NativePoint pt, ref uint pdwEffect) {
        // Copy is reported on every drag so the drop is offered as a copy.
        pdwEffect = NativeMethods.DropEffectCopy;
    }

    public void DragOver(uint grfKeyState, NativePoint pt, ref uint pdwEffect) {
        pdwEffect = NativeMethods.DropEffectCopy;
    }

    public void DragLeave() { }

    public void Drop(nint pDataObj, uint grfKeyState, NativePoint pt, ref uint pdwEffect) {
        pdwEffect = NativeMethods.DropEffectCopy;
        // A repeat Drop or Invoke on the same object returns at once.
        if (!_BeginInvoke()) {
            return;
        }

        try {
            _LaunchFromDataObject(pDataObj);
        } finally {
            // Exit is requested even if launching throws, so the host does not sit out the idle
            // timeout.
            _lifetime.RequestExit();
        }
    }

    public void GetTitle(nint psiItemArray, out nint ppszName) {
        ppszName = Marshal.StringToCoTaskMemUni("Rename with ZENTEREL 8");
    }

    public void GetIcon(nint psiItemArray, out nint ppszIcon) {
        string zenterelExe = Path.Combine(AppContext.BaseDirectory, "zenterel.exe");
        // Icon location: the quoted executable path, a comma, then icon index 0.
        ppszIcon = Marshal.StringToCoTaskMemUni($"\"{zenterelExe}\",0");
    }

    public int GetToolTip(nint psiItemArray, out nint ppszInfotip) {
        ppszInfotip = 0;
        return ENotImpl;
    }

    public void GetCanonicalName(out Guid pguidCommandName) {
        pguidCommandName = Guid.Empty;
    }

    public void GetState(nint psiItemArray, int fOkToBeSlow, out uint pCmdState) {
        pCmdState = ExpCmdStateEnabled;
    }

    public void Invoke(nint psiItemArray, nint pbc) {
        if (!_BeginInvoke()) {
            return;
        }

        try {
            _LaunchFromShellItemArray(psiItemArray);
        } finally {
            _lifetime.RequestExit();
        }
    }

    public void GetFlags(out uint pFlags) {
        pFlags = ExpCmdFlagsDefault;
    }

    public int EnumSubCommands(out nint ppEnum) {
        ppEnum = 0;
        return ENotImpl;
    }

    /// <summary>
    /// A command that is collected without ever being invoked still ends the host.
    /// </summary>
    ~ShellVerbExecuteCommand() {
        if (!_invoked) {
            _lifetime.RequestExit();
        }
    }

    private bool _BeginInvoke() {
        if (_invoked) {
            return false;
        }

        _invoked = true;
        // The finalizer is cancelled because the invoke path requests exit itself.
        GC.SuppressFinalize(this);
        return true;
    }

    private static void _LaunchFromDataObject(nint pDataObj) {
        if (pDataObj == 0) {
            return;
        }

        // Converts the dropped data into the item array that _LaunchFromShellItemArray reads; a
        // failed HRESULT or a null array ends the request silently.
        Guid iid = new("b63ea76d-1f85-456f-a19c-48159efa858b");
        int hr = NativeMethods.SHCreateShellItemArrayFromDataObject(
            pDataObj,
            in iid,
            out nint shellArray
        );
        if (hr < 0 || shellArray == 0) {
            return;
        }

        try {
            _LaunchFromShellItemArray(shellArray);
        } finally {
            // This method owns the created array, so it releases it even when launching throws.
            Marshal.Release(shellArray);
        }
    }

    private static void _LaunchFromShellItemArray(nint psiItemArray) {
        IReadOnlyList<string> paths = ShellVerbFileList.SelectNonEmptyPaths(
            _CollectFilesystemPaths(psiItemArray)
        );
        if (paths.Count == 0) {
            return;
        }

        string listPath = ShellVerbFileList.WriteTempListFile(paths);
        // If the executable is missing or fails to start, the list file is deleted; otherwise it
        // is left for the started process.
        if (!ShellVerbZenterelLauncher.TryStartWithFileList(listPath)) {
            ShellVerbZenterelLauncher.TryDeleteListFile(listPath);
        }
    }

    private static List<string> _CollectFilesystemPaths(nint psiItemArray) {
        List<string> paths = [];
        if (psiItemArray == 0) {
            return paths;
        }

        try {
            // The incoming pointer is wrapped but not released here; the caller owns it.
            IShellItemArray items = (IShellItemArray)
                ShellVerbComWrappers.Instance.GetOrCreateObjectForComInstance(
                    psiItemArray,
                    CreateObjectFlags.None
                );

            items.GetCount(out uint count);
            for (uint i = 0; i < count; i++) {
                items.GetItemAt(i, out IShellItem item);
                try {
                    // Items without a file-system path throw and are skipped, so a mixed selection
                    // yields only the paths that could be read.
                    item.GetDisplayName(NativeMethods.SigdnFilesystemPath, out string path);
                    paths.Add(path);
                } catch (COMException) {
                    // Skip items without a filesystem display name.
                } catch (ArgumentException) {
                }
            }
        } catch (COMException) {
            // Empty or unavailable item array.
        }

        return paths;
    }
}
