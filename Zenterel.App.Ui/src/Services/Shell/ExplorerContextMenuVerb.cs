/*
 * Holds the verb's fixed names and builds registry strings from an executable path. Each builder
 * first validates the path it is given. Paths must be fully qualified and free of quotation marks
 * because they are wrapped in quotes in the icon and LocalServer32 values.
 */
using System;
using System.IO;

namespace Zenterel.App.Ui.Services.Shell;

public static class ExplorerContextMenuVerb
{
    public const string Name = "RenameWithZENTEREL8";

    public const string DisplayName = "Rename with ZENTEREL 8";
    public const string MultiSelectModel = "Player";

    /// <summary>
    /// Gives a registry icon reference with index 0, e.g. C:\App\Zenterel.exe becomes
    /// "C:\App\Zenterel.exe",0.
    /// </summary>
    public static string FormatIcon(string exePath)
    {
        EnsureValidExePath(exePath);
        return $"\"{exePath}\",0";
    }

    /// <summary>
    /// The helper is expected beside the executable: C:\App\Zenterel.exe gives C:\App\ZenterelShellVerb.exe.
    /// </summary>
    public static string ResolveHelperPath(string exePath)
    {
        EnsureValidExePath(exePath);
        var directory = Path.GetDirectoryName(exePath);
        // A fully qualified root such as C:\ has no directory part, so it is rejected here instead
        // of producing a helper path.
        if (string.IsNullOrEmpty(directory))
        {
            throw new ArgumentException("Executable path must include a directory.", nameof(exePath));
        }

        return Path.Combine(directory, "ZenterelShellVerb.exe");
    }

    /// <summary>
    /// C:\App\ZenterelShellVerb.exe becomes the same path wrapped in double quotes, which the
    /// registration check strips again.
    /// </summary>
    public static string FormatLocalServer(string helperPath)
    {
        EnsureValidExePath(helperPath);
        return $"\"{helperPath}\"";
    }

    /// <summary>
    /// Rejects null, empty or whitespace input, relative paths such as App\Zenterel.exe, and any
    /// path containing a quotation mark, which would break the quoted values built above.
    /// </summary>
    internal static void EnsureValidExePath(string exePath)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(exePath);
        if (!Path.IsPathFullyQualified(exePath))
        {
            throw new ArgumentException("Executable path must be fully qualified.", nameof(exePath));
        }

        if (exePath.Contains('"'))
        {
            throw new ArgumentException("Executable path must not contain quotation marks.", nameof(exePath));
        }
    }
}
