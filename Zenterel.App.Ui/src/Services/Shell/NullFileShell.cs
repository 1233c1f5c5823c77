/*
 * Supplies do-nothing file shell operations and openers, plus a helper that finds the native
 * handle of the desktop main window for use as an owner handle.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;

namespace Zenterel.App.Ui.Services.Shell;

public sealed class NullFileShellOperations : IFileShellOperations
{
    public static NullFileShellOperations Instance { get; } = new();

    /// <summary>
    /// Every operation reports success without touching any path, so callers continue as if the
    /// work had completed.
    /// </summary>
    public FileShellOperationResult Delete(IReadOnlyList<string> paths, bool recycle, nint ownerHwnd = default)
        => FileShellOperationResult.Succeeded;

    public FileShellOperationResult Copy(IReadOnlyList<string> paths, string destinationDirectory, nint ownerHwnd = default)
        => FileShellOperationResult.Succeeded;

    public FileShellOperationResult Move(IReadOnlyList<string> paths, string destinationDirectory, nint ownerHwnd = default)
        => FileShellOperationResult.Succeeded;
}

public sealed class NullFileShellOpener : IFileShellOpener
{
    public static NullFileShellOpener Instance { get; } = new();

    /// <summary>
    /// Each opener method ignores its argument and returns immediately.
    /// </summary>
    public void OpenWithDefaultApp(string path) { }

    public void RevealInFileManager(string path) { }

    public void OpenFolderInFileManager(string folderPath) { }

    public void ShowProperties(string path) { }
}

public static class ShellOwnerHwnd
{
    /// <summary>
    /// Returns 0 when the app is not using a classic desktop lifetime, when there is no main
    /// window, or when no platform handle is available. The result can therefore be passed directly
    /// as ownerHwnd, whose default is also 0.
    /// </summary>
    public static nint TryGetMainWindowHandle()
    {
        if (Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop
            || desktop.MainWindow is null)
        {
            return 0;
        }

        var handle = desktop.MainWindow.TryGetPlatformHandle();
        return handle?.Handle ?? 0;
    }
}
