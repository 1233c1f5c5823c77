/*
 * Runs the out-of-process COM server on the calling thread: it arms the idle timeout, registers
 * the class factory under the command's CLSID, then pumps messages until the lifetime posts a
 * quit. On the way out the registration is revoked and the factory reference released, also when
 * the loop throws.
 */
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace Zenterel.ShellVerb.Com;

[SupportedOSPlatform("windows")]
internal static class WindowsShellVerbHost {
    private static readonly TimeSpan IdleTimeout = TimeSpan.FromSeconds(30);

    public static void Run() {
        uint staThreadId = NativeMethods.GetCurrentThreadId();
        using ShellVerbHostLifetime lifetime = new(staThreadId, IdleTimeout);
        lifetime.ArmIdleTimeout();

        ShellVerbClassFactory factory = new(lifetime);
        nint factoryUnknown = ShellVerbComWrappers.Instance.GetOrCreateComInterfaceForObject(
            factory,
            CreateComInterfaceFlags.None
        );

        Guid clsid = Guid.Parse("87012E86-BC62-4E7F-85FD-3E093F62BDB4");
        int hr = NativeMethods.CoRegisterClassObject(
            in clsid,
            factoryUnknown,
            NativeMethods.ClsctxLocalServer,
            NativeMethods.RegclsSingleUse,
            out uint registration
        );
        // If registration fails, the factory reference is released before the HRESULT is thrown as
        // an exception.
        if (hr < 0) {
            Marshal.Release(factoryUnknown);
            Marshal.ThrowExceptionForHR(hr);
        }

        try {
            // GetMessage returns zero for the quit message and -1 on error, and either one ends
            // the loop.
            while (NativeMethods.GetMessage(out NativeMsg msg, 0, 0, 0) > 0) {
                _ = NativeMethods.TranslateMessage(in msg);
                _ = NativeMethods.DispatchMessage(in msg);
            }
        } finally {
            _ = NativeMethods.CoRevokeClassObject(registration);
            Marshal.Release(factoryUnknown);
        }
    }
}
