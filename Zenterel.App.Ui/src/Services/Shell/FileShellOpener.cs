namespace Zenterel.App.Ui.Services.Shell;

public static class FileShellOpener
{
    /// <param name="reportFailures">Off Windows, a failure to open throws (for callers that show it) instead of only being logged.</param>
    public static IFileShellOpener CreateDefault(bool reportFailures = false) =>
        OperatingSystem.IsWindows() ? new WindowsFileShellOpener() : new LinuxFileShellOpener(reportFailures);
}
