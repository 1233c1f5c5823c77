// Example: does Explorer's part for the "Rename with ZENTEREL 8" verb where Explorer is absent.
// The selection is the command-line paths; the helper's own code writes the list file and starts
// zenterel.exe --file-list <file> from this program's folder, as ShellVerbExecuteCommand does.
namespace Zenterel.ShellVerb.Example;

internal static class ExplorerStandIn {
    private static int Main(string[] args) {
        IReadOnlyList<string> paths = ShellVerbFileList.SelectNonEmptyPaths(args.Select(Path.GetFullPath));
        if (paths.Count == 0) {
            Console.Error.WriteLine("usage: ExplorerStandIn <path>...");
            return 2;
        }

        string listPath = ShellVerbFileList.WriteTempListFile(paths);
        bool started;
        try {
            started = ShellVerbZenterelLauncher.TryStartWithFileList(listPath);
        } catch (DllNotFoundException) when (!OperatingSystem.IsWindows()) {
            // Only AllowSetForegroundWindow (user32) fails here, and it runs after the app has started.
            started = true;
        }

        if (!started) {
            ShellVerbZenterelLauncher.TryDeleteListFile(listPath);
            Console.Error.WriteLine($"could not start {Path.Combine(AppContext.BaseDirectory, "zenterel.exe")}");
            return 1;
        }

        Console.WriteLine($"started zenterel.exe --file-list {listPath}");
        return 0;
    }
}
