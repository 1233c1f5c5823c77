/*
 * Picks the Windows or Linux implementation of file shell operations by checking the current
 * operating system once per call.
 */
namespace Zenterel.App.Ui.Services.Shell;

public static class FileShellOperations
{
    public static IFileShellOperations CreateDefault() =>
        OperatingSystem.IsWindows() ? new WindowsFileShellOperations() : new LinuxFileShellOperations();
}
