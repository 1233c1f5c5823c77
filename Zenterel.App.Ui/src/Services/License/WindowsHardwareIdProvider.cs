using System.Management;
using System.Runtime.Versioning;
using Serilog;

namespace Zenterel.App.Ui.Services.License;

/// <summary>Resolves a stable offline machine identifier from Windows hardware inventory.</summary>
public static class WindowsHardwareIdProvider
{
    /// <summary>
    /// Reads hardware inventory when running on Windows; throws for other hosts.
    /// </summary>
    /// <returns>A stable hardware identifier string, or an empty string when none is usable.</returns>
    public static string Resolve()
    {
        if (!OperatingSystem.IsWindows())
            throw new PlatformNotSupportedException("Windows hardware id requires Windows.");

        return _ResolveFromWmi();
    }

    /// <summary>
    /// Deterministic selection: SMBIOS UUID first, then baseboard serial, then CPU id.
    /// </summary>
    /// <param name="smbiosUuid">Raw UUID string from <c>Win32_ComputerSystemProduct</c>, or empty.</param>
    /// <param name="baseBoardSerial">Raw serial from <c>Win32_BaseBoard</c>, or empty.</param>
    /// <param name="processorId">Raw id from <c>Win32_Processor</c>, or empty.</param>
    /// <returns>The first suitable token, or an empty string when no hardware id could be built.</returns>
    public static string Resolve(string? smbiosUuid, string? baseBoardSerial, string? processorId)
    {
        // Fixed order keeps the id stable across runs. The UUID only needs to be present and not
        // all zeros; placeholder text is checked for the other two.
        if (!_IsGenericOrMissingUuid(smbiosUuid))
            return smbiosUuid!.Trim();

        if (_IsUsableHardwareToken(baseBoardSerial))
            return baseBoardSerial!.Trim();

        if (_IsUsableHardwareToken(processorId))
            return processorId!.Trim();

        // Callers get an empty string rather than an exception when every source is missing or a
        // placeholder.
        return string.Empty;
    }

    [SupportedOSPlatform("windows")]
    private static string _ResolveFromWmi()
    {
        string? uuid = _ReadFirstProperty("Win32_ComputerSystemProduct", "UUID");
        string? board = _ReadFirstProperty("Win32_BaseBoard", "SerialNumber");
        string? cpu = _ReadFirstProperty("Win32_Processor", "ProcessorId");

        return Resolve(uuid, board, cpu);
    }

    [SupportedOSPlatform("windows")]
    private static string? _ReadFirstProperty(string className, string propertyName)
    {
        try
        {
            using ManagementObjectSearcher searcher = new($"SELECT {propertyName} FROM {className}");
            foreach (ManagementBaseObject obj in searcher.Get())
            {
                // Disposes each WMI object, including the one returned early.
                using (obj)
                {
                    string? value = obj[propertyName]?.ToString();
                    if (!string.IsNullOrWhiteSpace(value))
                        return value;
                }
            }
        }
        catch (Exception ex)
        {
            // A failed query only logs, and its null sends Resolve on to the next source.
            Log.Warning(ex, "WMI read failed for {Class}.{Property}; trying next hardware id source.", className, propertyName);
        }

        return null;
    }

    private static bool _IsGenericOrMissingUuid(string? uuid)
    {
        if (string.IsNullOrWhiteSpace(uuid))
            return true;

        // Dashes are ignored, so "0000-0000" normalizes to "00000000" and counts as generic.
        string normalized = uuid.Replace("-", string.Empty, StringComparison.Ordinal).Trim();
        if (normalized.Length == 0)
            return true;

        foreach (char ch in normalized)
        {
            if (ch != '0')
                return false;
        }

        return true;
    }

    private static bool _IsUsableHardwareToken(string? token)
    {
        if (string.IsNullOrWhiteSpace(token))
            return false;

        string trimmed = token.Trim();
        // "None" must match the whole token. The other placeholders match as substrings, all
        // ignoring case.
        if (trimmed.Equals("None", StringComparison.OrdinalIgnoreCase))
            return false;

        if (trimmed.Contains("O.E.M.", StringComparison.OrdinalIgnoreCase))
            return false;

        if (trimmed.Contains("To be filled", StringComparison.OrdinalIgnoreCase))
            return false;

        return true;
    }
}
