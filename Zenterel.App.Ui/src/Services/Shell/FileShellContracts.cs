namespace Zenterel.App.Ui.Services.Shell;

/// <summary>File operations the File List asks of the system shell (recycle bin, copy/move with its dialogs).</summary>
public interface IFileShellOperations
{
    FileShellOperationResult Delete(IReadOnlyList<string> paths, bool recycle, nint ownerHwnd = default);

    FileShellOperationResult Copy(IReadOnlyList<string> paths, string destinationDirectory, nint ownerHwnd = default);

    FileShellOperationResult Move(IReadOnlyList<string> paths, string destinationDirectory, nint ownerHwnd = default);
}

/// <summary>Opening files, folders and web addresses through the system; a failure throws with a message for the user.</summary>
public interface IFileShellOpener
{
    void OpenWithDefaultApp(string path);

    void RevealInFileManager(string path);

    void OpenFolderInFileManager(string folderPath);

    void ShowProperties(string path);
}

/// <summary>How a shell file operation ended: done, cancelled by the user, or failed with a message.</summary>
public sealed record FileShellOperationResult(bool Success, bool Cancelled = false, string? ErrorMessage = null)
{
    public static FileShellOperationResult Succeeded { get; } = new(true);

    public static FileShellOperationResult UserCancelled { get; } = new(false, Cancelled: true);

    public static FileShellOperationResult Failed(string message) => new(false, ErrorMessage: message);
}

/// <summary>The Explorer "Rename with ZENTEREL 8" verb in the registry (Windows); off Windows the null one stands in.</summary>
public interface IExplorerContextMenuRegistration
{
    bool IsRegistered(string exePath);

    void Register(string exePath);

    void Unregister();
}
