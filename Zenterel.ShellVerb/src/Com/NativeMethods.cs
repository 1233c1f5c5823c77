/*
 * Win32 and COM entry points for the out-of-process host, bound with source-generated
 * LibraryImport stubs, plus the constants passed to them. The host registers its class object,
 * pumps its own thread's queue until PostThreadMessage delivers WmQuit from another thread, then
 * revokes the registration.
 */
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace Zenterel.ShellVerb.Com;

[SupportedOSPlatform("windows")]
internal static partial class NativeMethods {
    /// <summary>
    /// Registers the class object for activation in a separate local-server process.
    /// </summary>
    public const uint ClsctxLocalServer = 4;
    /// <summary>
    /// Single-use registration means COM gives the class object to one activation only, so a later
    /// activation needs a new process.
    /// </summary>
    public const uint RegclsSingleUse = 0;
    /// <summary>
    /// Posted to the message-loop thread so that GetMessage returns zero and the loop ends.
    /// </summary>
    public const uint WmQuit = 0x0012;
    /// <summary>
    /// Asks a shell item for its file-system path; items that have none fail the call.
    /// </summary>
    public const int SigdnFilesystemPath = unchecked((int)0x80058000);
    public const uint DropEffectCopy = 1;

    [LibraryImport("shell32.dll")]
    public static partial int SHCreateShellItemArrayFromDataObject(
        nint pdo,
        in Guid riid,
        out nint ppv
    );

    [LibraryImport("ole32.dll")]
    public static partial int CoRegisterClassObject(
        in Guid rclsid,
        nint pUnk,
        uint dwClsContext,
        uint flags,
        out uint lpdwRegister
    );

    [LibraryImport("ole32.dll")]
    public static partial int CoRevokeClassObject(uint dwRegister);

    [LibraryImport("user32.dll", EntryPoint = "GetMessageW")]
    public static partial int GetMessage(
        out NativeMsg lpMsg,
        nint hWnd,
        uint wMsgFilterMin,
        uint wMsgFilterMax
    );

    [LibraryImport("user32.dll")]
    public static partial int TranslateMessage(in NativeMsg lpMsg);

    [LibraryImport("user32.dll", EntryPoint = "DispatchMessageW")]
    public static partial nint DispatchMessage(in NativeMsg lpMsg);

    [LibraryImport("user32.dll")]
    public static partial int AllowSetForegroundWindow(int dwProcessId);

    [LibraryImport("user32.dll")]
    public static partial void PostQuitMessage(int nExitCode);

    [LibraryImport("user32.dll", EntryPoint = "PostThreadMessageW")]
    public static partial int PostThreadMessage(uint idThread, uint Msg, nuint wParam, nint lParam);

    [LibraryImport("kernel32.dll")]
    public static partial uint GetCurrentThreadId();
}
