/*
 * Windows implementations of the two shell contracts. The operations class runs delete, copy and
 * move through the Visual Basic FileIO helpers, one path at a time. It turns user cancellation and
 * the usual I/O errors into a FileShellOperationResult instead of letting them escape. The opener
 * starts processes through the shell or Explorer and calls ShellExecuteExW for the Properties
 * sheet. It reports failures as an InvalidOperationException with a readable message, which is the
 * exception the File List catches.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic.FileIO;

namespace Zenterel.App.Ui.Services.Shell;

/// <summary>Windows: delete (to the recycle bin), copy and move with the shell's own progress and conflict dialogs.</summary>
public sealed class WindowsFileShellOperations : IFileShellOperations
{
    public FileShellOperationResult Delete(IReadOnlyList<string> paths, bool recycle, nint ownerHwnd = default) =>
        _Run(paths, path =>
        {
            // Directory.Exists picks the folder or file helper; anything that is not an existing
            // folder, including a path that has vanished, goes to DeleteFile, and an exception of
            // the caught kinds then becomes a Failed result.
            var option = recycle ? RecycleOption.SendToRecycleBin : RecycleOption.DeletePermanently;
            if (Directory.Exists(path))
                FileSystem.DeleteDirectory(path, UIOption.OnlyErrorDialogs, option, UICancelOption.ThrowException);
            else
                FileSystem.DeleteFile(path, UIOption.OnlyErrorDialogs, option, UICancelOption.ThrowException);
        });

    public FileShellOperationResult Copy(IReadOnlyList<string> paths, string destinationDirectory, nint ownerHwnd = default) =>
        _Run(paths, path =>
        {
            // Trimming a trailing separator first keeps the folder's own name: "C:\Photos\"
            // becomes "C:\Photos", so the target is destination\Photos rather than an empty file
            // name.
            string target = Path.Combine(destinationDirectory, Path.GetFileName(Path.TrimEndingDirectorySeparator(path)));
            if (Directory.Exists(path))
                FileSystem.CopyDirectory(path, target, UIOption.AllDialogs, UICancelOption.ThrowException);
            else
                FileSystem.CopyFile(path, target, UIOption.AllDialogs, UICancelOption.ThrowException);
        });

    public FileShellOperationResult Move(IReadOnlyList<string> paths, string destinationDirectory, nint ownerHwnd = default) =>
        _Run(paths, path =>
        {
            string target = Path.Combine(destinationDirectory, Path.GetFileName(Path.TrimEndingDirectorySeparator(path)));
            if (Directory.Exists(path))
                FileSystem.MoveDirectory(path, target, UIOption.AllDialogs, UICancelOption.ThrowException);
            else
                FileSystem.MoveFile(path, target, UIOption.AllDialogs, UICancelOption.ThrowException);
        });

    /// <summary>
    /// Stops at the first path that throws, so paths handled before it stay deleted, copied or
    /// moved. With UICancelOption.ThrowException a cancel in a shell dialog arrives as
    /// OperationCanceledException and maps to UserCancelled; exception types outside the filter
    /// propagate to the caller.
    /// </summary>
    private static FileShellOperationResult _Run(IReadOnlyList<string> paths, Action<string> action)
    {
        try
        {
            foreach (string path in paths)
                action(path);
            return FileShellOperationResult.Succeeded;
        }
        catch (OperationCanceledException)
        {
            return FileShellOperationResult.UserCancelled;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or ArgumentException or NotSupportedException)
        {
            return FileShellOperationResult.Failed(ex.Message);
        }
    }
}

/// <summary>Windows: the default app, Explorer (reveal, folder) and the shell's Properties sheet.</summary>
public sealed class WindowsFileShellOpener : IFileShellOpener
{
    /// <summary>
    /// UseShellExecute lets the system choose the app associated with the file, or the handler for
    /// a web or mailto address.
    /// </summary>
    public void OpenWithDefaultApp(string path) => _Start(new ProcessStartInfo(path) { UseShellExecute = true });

    /// <summary>
    /// Explorer's /select switch opens the parent folder with the item highlighted; the quotes keep
    /// a path with spaces as one argument.
    /// </summary>
    public void RevealInFileManager(string path) => _Start(new ProcessStartInfo("explorer.exe", $"/select,\"{path}\""));

    public void OpenFolderInFileManager(string folderPath) => _Start(new ProcessStartInfo("explorer.exe", $"\"{folderPath}\""));

    public void ShowProperties(string path)
    {
        var info = new ShellExecuteInfo
        {
            cbSize = Marshal.SizeOf<ShellExecuteInfo>(),
            fMask = SeeMaskInvokeIdList,
            lpVerb = "properties",
            lpFile = path,
            nShow = SwShow,
        };
        // SetLastError on the import lets the parameterless Win32Exception read the shell's error
        // code for the message.
        if (!ShellExecuteExW(ref info))
            throw new InvalidOperationException($"The properties of {path} could not be shown: {new Win32Exception().Message}");
    }

    private static void _Start(ProcessStartInfo startInfo)
    {
        try
        {
            // The started process is not waited for; the returned handle, which may be null, is
            // only disposed.
            using var _ = Process.Start(startInfo);
        }
        catch (Win32Exception ex)
        {
            throw new InvalidOperationException($"{startInfo.FileName} could not be started: {ex.Message}", ex);
        }
    }

    private const uint SeeMaskInvokeIdList = 0x0000000C;
    private const int SwShow = 5;

    /// <summary>
    /// Sequential Unicode layout in the field order of the native SHELLEXECUTEINFOW, so the
    /// marshalled struct matches what shell32 reads; cbSize carries its marshalled size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct ShellExecuteInfo
    {
        public int cbSize;
        public uint fMask;
        public nint hwnd;
        public string? lpVerb;
        public string? lpFile;
        public string? lpParameters;
        public string? lpDirectory;
        public int nShow;
        public nint hInstApp;
        public nint lpIDList;
        public string? lpClass;
        public nint hkeyClass;
        public uint dwHotKey;
        public nint hIcon;
        public nint hProcess;
    }

    [DllImport("shell32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool ShellExecuteExW(ref ShellExecuteInfo info);
}
