/*
 * Declares the COM interfaces this host implements, for which the source generator builds native
 * vtables: a class factory, a drop target and an Explorer command. Members marked PreserveSig
 * return their HRESULT as is, and for the rest a thrown exception becomes the failure HRESULT.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

namespace Zenterel.ShellVerb.Com;

[GeneratedComInterface]
[Guid("00000001-0000-0000-C000-000000000046")]
internal partial interface IClassFactory {
    [PreserveSig]
    int CreateInstance(nint pUnkOuter, in Guid riid, out nint ppvObject);

    [PreserveSig]
    int LockServer(int fLock);
}

[GeneratedComInterface]
[Guid("00000122-0000-0000-C000-000000000046")]
internal partial interface IDropTarget {
    void DragEnter(nint pDataObj, uint grfKeyState, NativePoint pt, ref uint pdwEffect);

    void DragOver(uint grfKeyState, NativePoint pt, ref uint pdwEffect);

    void DragLeave();

    void Drop(nint pDataObj, uint grfKeyState, NativePoint pt, ref uint pdwEffect);
}

[GeneratedComInterface]
[Guid("a08ce4d0-fa25-44ab-b900-c12bde27c0e6")]
internal partial interface IExplorerCommand {
    void GetTitle(nint psiItemArray, out nint ppszName);

    void GetIcon(nint psiItemArray, out nint ppszIcon);

    /// <summary>
    /// Returned raw so the command can answer not-implemented without throwing.
    /// </summary>
    [PreserveSig]
    int GetToolTip(nint psiItemArray, out nint ppszInfotip);

    void GetCanonicalName(out Guid pguidCommandName);

    void GetState(nint psiItemArray, int fOkToBeSlow, out uint pCmdState);

    void Invoke(nint psiItemArray, nint pbc);

    void GetFlags(out uint pFlags);

    [PreserveSig]
    int EnumSubCommands(out nint ppEnum);
}
