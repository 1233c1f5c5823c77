#if WINDOWS
using System.Diagnostics;
using System.Runtime.Versioning;
using Zenterel.ShellVerb.Com;

namespace Zenterel.ShellVerb;

[SupportedOSPlatform("windows")]
internal static class ShellVerbZenterelLauncher {
    public static bool TryStartWithFileList(string listPath) {
        ArgumentException.ThrowIfNullOrWhiteSpace(listPath);

        string zenterelExe = Path.Combine(AppContext.BaseDirectory, "zenterel.exe");
        if (!File.Exists(zenterelExe)) {
            return false;
        }

        ProcessStartInfo psi = new(zenterelExe) {
            UseShellExecute = false,
        };
        psi.ArgumentList.Add("--file-list");
        psi.ArgumentList.Add(listPath);

        Process? process;
        try {
            process = Process.Start(psi);
        } catch (Exception) {
            return false;
        }

        if (process is null) {
            return false;
        }

        using (process) {
            NativeMethods.AllowSetForegroundWindow(process.Id);
        }

        return true;
    }

    public static void TryDeleteListFile(string? listPath) {
        if (listPath is null) {
            return;
        }

        try {
            if (File.Exists(listPath)) {
                File.Delete(listPath);
            }
        } catch (Exception) {
            // Best effort.
        }
    }
}
#endif
