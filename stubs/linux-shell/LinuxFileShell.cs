// Stand-in (stubs/linux-shell) for the Windows shell that 001's File List uses off Windows: the desktop app compiles
// this file in (Zenterel.App.Ui.csproj) and FileShellOperations/FileShellOpener.CreateDefault() pick it when not on
// Windows. Delete moves to the freedesktop.org trash (or deletes for good), copy and move use System.IO, and opening
// goes through xdg-open; when xdg-open is absent or fails, the failure is logged as a warning, and thrown to the
// callers that show it (reportFailures), never a silent success.
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;

using Serilog;

namespace Zenterel.App.Ui.Services.Shell;

public sealed class LinuxFileShellOperations : IFileShellOperations
{
    private readonly string _trashRoot;

    /// <param name="trashRoot">The trash folder (default: $XDG_DATA_HOME/Trash, else ~/.local/share/Trash).</param>
    public LinuxFileShellOperations(string? trashRoot = null)
    {
        string dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME") is { Length: > 0 } xdg
            ? xdg
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share");
        _trashRoot = trashRoot ?? Path.Combine(dataHome, "Trash");
    }

    public FileShellOperationResult Delete(IReadOnlyList<string> paths, bool recycle, nint ownerHwnd = default) =>
        _Run(paths, path =>
        {
            if (recycle)
                _MoveToTrash(path);
            else if (Directory.Exists(path))
                Directory.Delete(path, recursive: true);
            else if (File.Exists(path))
                File.Delete(path);
            else
                throw new FileNotFoundException($"{path} does not exist.");
        });

    public FileShellOperationResult Copy(IReadOnlyList<string> paths, string destinationDirectory, nint ownerHwnd = default) =>
        _Run(paths, path =>
        {
            string target = _FreeTarget(path, destinationDirectory);
            if (Directory.Exists(path))
            {
                if (_IsSameOrInside(destinationDirectory, path))
                    throw new IOException($"{path} cannot be copied into itself.");
                _CopyDirectory(path, target);
            }
            else
            {
                File.Copy(path, target);
            }
        });

    public FileShellOperationResult Move(IReadOnlyList<string> paths, string destinationDirectory, nint ownerHwnd = default) =>
        _Run(paths, path =>
        {
            string target = Path.Combine(destinationDirectory, _Name(path));
            if (string.Equals(Path.GetFullPath(target), Path.GetFullPath(path), StringComparison.Ordinal))
                return;
            if (File.Exists(target) || Directory.Exists(target))
                throw new IOException($"{target} already exists.");
            if (Directory.Exists(path))
            {
                if (_IsSameOrInside(destinationDirectory, path))
                    throw new IOException($"{path} cannot be moved into itself.");
                _MoveDirectory(path, target);
            }
            else
            {
                File.Move(path, target);
            }
        });

    private void _MoveToTrash(string path)
    {
        string full = Path.TrimEndingDirectorySeparator(Path.GetFullPath(path));
        if (!File.Exists(full) && !Directory.Exists(full))
            throw new FileNotFoundException($"{full} does not exist.");
        string files = Path.Combine(_trashRoot, "files");
        string info = Path.Combine(_trashRoot, "info");
        Directory.CreateDirectory(files);
        Directory.CreateDirectory(info);

        // One name in files/ and info/ (the spec's pairing); a taken name gets a counter.
        string name = _Name(full);
        string trashName = name;
        for (int n = 2; File.Exists(Path.Combine(info, trashName + ".trashinfo")) || File.Exists(Path.Combine(files, trashName))
                 || Directory.Exists(Path.Combine(files, trashName)); n++)
            trashName = $"{Path.GetFileNameWithoutExtension(name)}.{n}{Path.GetExtension(name)}";

        string infoPath = Path.Combine(info, trashName + ".trashinfo");
        File.WriteAllText(infoPath,
            "[Trash Info]\nPath=" + Uri.EscapeDataString(full).Replace("%2F", "/") + "\nDeletionDate="
            + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "\n");
        try
        {
            if (Directory.Exists(full))
                _MoveDirectory(full, Path.Combine(files, trashName));
            else
                File.Move(full, Path.Combine(files, trashName));
        }
        catch
        {
            File.Delete(infoPath);
            throw;
        }
    }

    private static FileShellOperationResult _Run(IReadOnlyList<string> paths, Action<string> action)
    {
        var failures = new List<string>();
        foreach (string path in paths)
        {
            try
            {
                action(path);
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or ArgumentException or NotSupportedException)
            {
                failures.Add(ex.Message);
            }
        }

        return failures.Count == 0 ? FileShellOperationResult.Succeeded : FileShellOperationResult.Failed(string.Join(Environment.NewLine, failures));
    }

    private static string _Name(string path) => Path.GetFileName(Path.TrimEndingDirectorySeparator(path));

    /// <summary>The target in <paramref name="folder"/>; a taken name becomes "name - Copy", "name - Copy (2)", … as in a file manager.</summary>
    private static string _FreeTarget(string source, string folder)
    {
        string name = _Name(source);
        bool isFolder = Directory.Exists(source);
        string stem = isFolder ? name : Path.GetFileNameWithoutExtension(name);
        string extension = isFolder ? string.Empty : Path.GetExtension(name);
        string target = Path.Combine(folder, name);
        for (int n = 1; File.Exists(target) || Directory.Exists(target); n++)
            target = Path.Combine(folder, stem + (n == 1 ? " - Copy" : $" - Copy ({n})") + extension);
        return target;
    }

    private static bool _IsSameOrInside(string folder, string source)
    {
        string a = Path.TrimEndingDirectorySeparator(Path.GetFullPath(folder)) + Path.DirectorySeparatorChar;
        string b = Path.TrimEndingDirectorySeparator(Path.GetFullPath(source)) + Path.DirectorySeparatorChar;
        return a.StartsWith(b, StringComparison.Ordinal);
    }

    private static void _CopyDirectory(string source, string target)
    {
        Directory.CreateDirectory(target);
        foreach (string file in Directory.GetFiles(source))
            File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
        foreach (string folder in Directory.GetDirectories(source))
            _CopyDirectory(folder, Path.Combine(target, Path.GetFileName(folder)));
    }

    /// <summary>Directory.Move, or copy and delete when the target is on another file system.</summary>
    private static void _MoveDirectory(string source, string target)
    {
        try
        {
            Directory.Move(source, target);
        }
        catch (IOException) when (!Directory.Exists(target))
        {
            _CopyDirectory(source, target);
            Directory.Delete(source, recursive: true);
        }
    }
}

/// <param name="reportFailures">A failure to open throws for the caller to show; without it, it is only logged.</param>
public sealed class LinuxFileShellOpener(bool reportFailures = false) : IFileShellOpener
{
    public void OpenWithDefaultApp(string path) => _XdgOpen(path);

    /// <summary>xdg-open has no "select this item": the item's folder is opened.</summary>
    public void RevealInFileManager(string path) =>
        _XdgOpen(Directory.Exists(path) ? path : Path.GetDirectoryName(Path.GetFullPath(path)) ?? path);

    public void OpenFolderInFileManager(string folderPath) => _XdgOpen(folderPath);

    public void ShowProperties(string path) =>
        throw new InvalidOperationException("This system has no file properties window to show for " + path + ".");

    private void _XdgOpen(string target)
    {
        var startInfo = new ProcessStartInfo("xdg-open") { UseShellExecute = false };
        startInfo.ArgumentList.Add(target);
        string failure;
        try
        {
            using var process = Process.Start(startInfo)
                ?? throw new InvalidOperationException("xdg-open could not be started.");
            // xdg-open hands the target on and exits; one still running (a browser it waits for) has opened it.
            if (!process.WaitForExit(TimeSpan.FromSeconds(2)) || process.ExitCode == 0)
                return;
            failure = $"{target} could not be opened: xdg-open exited with code {process.ExitCode}.";
        }
        catch (Win32Exception ex)
        {
            failure = $"{target} could not be opened: xdg-open is not available ({ex.Message}).";
        }

        Log.Warning("{Failure}", failure);
        if (reportFailures)
            throw new InvalidOperationException(failure);
    }
}
