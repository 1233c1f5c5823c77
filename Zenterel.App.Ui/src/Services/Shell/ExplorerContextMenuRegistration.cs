/*
 * Adds, checks and removes an Explorer context-menu verb on Windows by writing under
 * HKEY_CLASSES_ROOT, and falls back to a no-op implementation on other platforms. The verb is
 * written for both the "*" (all files) and "Directory" classes. Each entry points, through a
 * DropTarget Clsid value, at a CLSID key whose LocalServer32 value launches a helper executable
 * beside the application. Register, IsRegistered and Unregister each repeat their work in the
 * 64-bit and then the 32-bit registry view. ExplorerContextMenuVerb supplies the verb name,
 * display strings, icon reference and helper path.
 */
using System;
using System.IO;
using System.Runtime.Versioning;
using Microsoft.Win32;

namespace Zenterel.App.Ui.Services.Shell;

public static class ExplorerContextMenuRegistration
{
    /// <summary>
    /// Returns the Windows implementation only when running on Windows, and the shared null
    /// instance everywhere else, so callers need no platform check of their own.
    /// </summary>
    public static IExplorerContextMenuRegistration CreateDefault()
    {
        if (OperatingSystem.IsWindows())
        {
            return new WindowsExplorerContextMenuRegistration();
        }

        return NullExplorerContextMenuRegistration.Instance;
    }
}

[SupportedOSPlatform("windows")]
public sealed class WindowsExplorerContextMenuRegistration : IExplorerContextMenuRegistration
{
    static readonly string[] _FileClassRoots = { "*", "Directory" };
    /// <summary>
    /// Both views are written and checked so that 64-bit and 32-bit processes see the same entries.
    /// </summary>
    static readonly RegistryView[] _RegistryViews = { RegistryView.Registry64, RegistryView.Registry32 };

    /// <summary>
    /// Returns true only when, in both views, both file classes carry the expected DropTarget Clsid
    /// and LocalServer32 resolves to the helper path; the first mismatch returns false. An invalid
    /// exePath throws from ResolveHelperPath before any key is read.
    /// </summary>
    public bool IsRegistered(string exePath)
    {
        var helperPath = ExplorerContextMenuVerb.ResolveHelperPath(exePath);
        foreach (var view in _RegistryViews)
        {
            using var classesRoot = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, view);
            foreach (var fileClass in _FileClassRoots)
            {
                if (!_HasMatchingDropTarget(classesRoot, fileClass))
                {
                    return false;
                }
            }

            if (!_LocalServerMatches(classesRoot, helperPath))
            {
                return false;
            }
        }

        return true;
    }

    public void Register(string exePath)
    {
        var helperPath = ExplorerContextMenuVerb.ResolveHelperPath(exePath);
        // The helper's existence is checked before any key is written, so a missing helper leaves
        // the registry as it was.
        if (!File.Exists(helperPath))
        {
            throw new FileNotFoundException("Explorer context-menu helper was not found beside the application (ZenterelShellVerb.exe).", helperPath);
        }

        var icon = ExplorerContextMenuVerb.FormatIcon(exePath);
        foreach (var view in _RegistryViews)
        {
            using var classesRoot = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, view);
            foreach (var fileClass in _FileClassRoots)
            {
                _WriteVerb(classesRoot, fileClass, icon);
            }

            _WriteLocalServer(classesRoot, helperPath);
        }
    }

    /// <summary>
    /// Missing keys are tolerated, so calling this on a machine with nothing registered, or calling
    /// it twice, does nothing and does not throw.
    /// </summary>
    public void Unregister()
    {
        foreach (var view in _RegistryViews)
        {
            using var classesRoot = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, view);
            foreach (var fileClass in _FileClassRoots)
            {
                classesRoot.DeleteSubKeyTree(_VerbRelativePath(fileClass), throwOnMissingSubKey: false);
            }

            classesRoot.DeleteSubKeyTree(_ClsidRelativePath(), throwOnMissingSubKey: false);
        }
    }

    static bool _HasMatchingDropTarget(RegistryKey classesRoot, string fileClass)
    {
        using var dropTarget = classesRoot.OpenSubKey($@"{_VerbRelativePath(fileClass)}\DropTarget");
        var clsid = dropTarget?.GetValue("Clsid") as string;
        return clsid is not null
            && string.Equals(clsid, "{87012E86-BC62-4E7F-85FD-3E093F62BDB4}", StringComparison.OrdinalIgnoreCase);
    }

    static bool _LocalServerMatches(RegistryKey classesRoot, string expectedHelperPath)
    {
        using var localServer = classesRoot.OpenSubKey($@"{_ClsidRelativePath()}\LocalServer32");
        var value = localServer?.GetValue(null) as string;
        // A missing key, a non-string value or an empty string all count as not registered.
        if (value is not { Length: > 0 })
        {
            return false;
        }

        // FormatLocalServer wraps the path in quotes, so surrounding whitespace and quotes are
        // stripped before the case-insensitive comparison; "C:\App\ZenterelShellVerb.exe" with
        // quotes matches C:\App\ZenterelShellVerb.exe.
        return string.Equals(value.Trim().Trim('"'), expectedHelperPath, StringComparison.OrdinalIgnoreCase);
    }

    static void _WriteVerb(RegistryKey classesRoot, string fileClass, string icon)
    {
        using var verbKey = classesRoot.CreateSubKey(_VerbRelativePath(fileClass))
            ?? throw new InvalidOperationException($"Unable to create shell verb key for {fileClass}.");
        verbKey.SetValue(null, ExplorerContextMenuVerb.DisplayName);
        verbKey.SetValue("Icon", icon);
        verbKey.SetValue("MultiSelectModel", ExplorerContextMenuVerb.MultiSelectModel);
        // Any command subkey is removed, which leaves DropTarget as the verb's only handler entry.
        verbKey.DeleteSubKeyTree("command", throwOnMissingSubKey: false);
        using var dropTarget = verbKey.CreateSubKey("DropTarget")
            ?? throw new InvalidOperationException($"Unable to create DropTarget key for {fileClass}.");
        dropTarget.SetValue("Clsid", "{87012E86-BC62-4E7F-85FD-3E093F62BDB4}");
    }

    static void _WriteLocalServer(RegistryKey classesRoot, string helperPath)
    {
        using var clsidKey = classesRoot.CreateSubKey(_ClsidRelativePath())
            ?? throw new InvalidOperationException("Unable to create Explorer shell verb CLSID key.");
        clsidKey.SetValue(null, "ZENTEREL 8 Shell Verb (IDropTarget)");
        using var serverKey = clsidKey.CreateSubKey("LocalServer32")
            ?? throw new InvalidOperationException("Unable to create LocalServer32 key.");
        serverKey.SetValue(null, ExplorerContextMenuVerb.FormatLocalServer(helperPath));
    }

    /// <summary>
    /// For example "*" gives *\shell\RenameWithZENTEREL8 and "Directory" gives
    /// Directory\shell\RenameWithZENTEREL8.
    /// </summary>
    static string _VerbRelativePath(string fileClass) =>
        $@"{fileClass}\shell\{ExplorerContextMenuVerb.Name}";

    static string _ClsidRelativePath() =>
        @"CLSID\{87012E86-BC62-4E7F-85FD-3E093F62BDB4}";
}
