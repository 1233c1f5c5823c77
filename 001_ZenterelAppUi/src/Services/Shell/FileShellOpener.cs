namespace Zenterel.App.Ui.Services.Shell;

public static class FileShellOpener
{
    public static IFileShellOpener CreateDefault() =>
        OperatingSystem.IsWindows() ? new WindowsFileShellOpener() : new LinuxFileShellOpener();
}
