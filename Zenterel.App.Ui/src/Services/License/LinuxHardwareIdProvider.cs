using Serilog;

namespace Zenterel.App.Ui.Services.License;

/// <summary>Resolves a stable offline machine identifier on non-Windows hosts from the systemd/D-Bus machine id.</summary>
public static class LinuxHardwareIdProvider
{
    private static readonly string[] _MachineIdPaths = ["/etc/machine-id", "/var/lib/dbus/machine-id"];

    /// <summary>Reads the first non-blank machine-id file.</summary>
    /// <returns>The trimmed machine id, or an empty string (machine code falls back) when none is readable.</returns>
    public static string Resolve()
    {
        foreach (string path in _MachineIdPaths)
        {
            try
            {
                if (!File.Exists(path))
                    continue;

                string id = File.ReadAllText(path).Trim();
                if (id.Length > 0)
                    return id;
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Could not read {Path}; trying next hardware id source.", path);
            }
        }

        return string.Empty;
    }
}
