#if WINDOWS
using System.Runtime.Versioning;
using Zenterel.ShellVerb.Com;
#endif

namespace Zenterel.ShellVerb;

internal static class Program {
    [STAThread]
    private static void Main() {
        if (!OperatingSystem.IsWindows()) {
            return;
        }

        _RunWindowsHost();
    }

#if WINDOWS
    [SupportedOSPlatform("windows")]
    private static void _RunWindowsHost() {
        WindowsShellVerbHost.Run();
    }
#endif
}
