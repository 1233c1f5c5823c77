/*
 * Class factory handed to COM that builds a fresh command for each activation and gives it the
 * shared host lifetime.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using System.Runtime.Versioning;

namespace Zenterel.ShellVerb.Com;

[SupportedOSPlatform("windows")]
[GeneratedComClass]
internal sealed partial class ShellVerbClassFactory : IClassFactory {
    private readonly ShellVerbHostLifetime _lifetime;

    public ShellVerbClassFactory(ShellVerbHostLifetime lifetime) {
        _lifetime = lifetime;
    }

    public int CreateInstance(nint pUnkOuter, in Guid riid, out nint ppvObject) {
        ppvObject = 0;
        // Aggregation is refused with a failure HRESULT and a null result.
        if (pUnkOuter != 0) {
            return unchecked((int)0x80040110);
        }

        ShellVerbExecuteCommand command = new(_lifetime);
        // Each new command restarts the idle countdown before it is handed out.
        _lifetime.ArmIdleTimeout();

        nint unknown = ShellVerbComWrappers.Instance.GetOrCreateComInterfaceForObject(
            command,
            CreateComInterfaceFlags.None
        );

        // QueryInterface adds the caller's reference, so the reference taken at creation is
        // dropped here.
        int hresult = Marshal.QueryInterface(unknown, in riid, out ppvObject);
        Marshal.Release(unknown);
        return hresult;
    }

    public int LockServer(int fLock) => 0;
}
