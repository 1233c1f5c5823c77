using System.Diagnostics;

using Zenterel.App.Ui;
using Zenterel.App.Ui.Services.Shell;
using Zenterel.Tests.Engine;

namespace Zenterel.Tests.Ui;

/// <summary>The Explorer verb's hand-over: 002 writes the list and starts zenterel.exe --file-list; the app reads it.</summary>
public class ShellVerbFileListTests
{
    [Fact]
    public void AFileListKeepsTheExistingPathsSkipsTheMissingOneAndIsDeleted()
    {
        using var temp = new TempFolder();
        string a = temp.File("a.jpg");
        string folder = Path.GetDirectoryName(temp.File("sub/b.png"))!;
        string list = temp.File("list.txt", string.Join('\n', a, Path.Combine(temp.Path, "gone.jpg"), "", folder));

        Assert.Equal([a, folder], UiStartupArgsParser.ReadFileList(list));
        Assert.False(File.Exists(list));
    }

    // Runs 002's example (ExplorerStandIn, net10.0-windows) as a child process from a copy of its output folder with
    // fake-zenterel.sh as zenterel.exe: the helper's ShellVerbFileList writes the list and its launcher starts the app.
    [Fact]
    public void TheExplorerVerbWritesTheListAndStartsZenterelWithFileList()
    {
        Assert.SkipWhen(OperatingSystem.IsWindows(), "zenterel.exe is a shell script here");
        using var temp = new TempFolder();
        string example = Path.Combine(_RepoRoot(), "Zenterel.ShellVerb", "example");
        string built = Path.GetDirectoryName(Directory.GetFiles(Path.Combine(example, "bin"), "ExplorerStandIn.dll", SearchOption.AllDirectories)
            .OrderByDescending(File.GetLastWriteTimeUtc).First())!;
        string helper = Directory.CreateDirectory(Path.Combine(temp.Path, "helper")).FullName;
        foreach (string file in Directory.GetFiles(built))
            File.Copy(file, Path.Combine(helper, Path.GetFileName(file)));
        string app = Path.Combine(helper, "zenterel.exe");
        File.Copy(Path.Combine(example, "fake-zenterel.sh"), app, overwrite: true); // keeps its executable mode
        string a = temp.File("a.jpg"), b = temp.File("b c.png");

        var process = Process.Start(new ProcessStartInfo("dotnet", [Path.Combine(helper, "ExplorerStandIn.dll"), a, b]) { RedirectStandardOutput = true })!;
        string[] output = process.StandardOutput.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries);
        process.WaitForExit();

        Assert.Equal(0, process.ExitCode);
        string listFile = Assert.Single(output, line => line.StartsWith("fake zenterel.exe args: --file-list ", StringComparison.Ordinal))["fake zenterel.exe args: --file-list ".Length..];
        Assert.StartsWith(Path.Combine(Path.GetTempPath(), "zenterel-filelist-"), listFile);
        Assert.Equal([a, b], output.SkipWhile(line => !line.StartsWith("fake", StringComparison.Ordinal)).Skip(1).Take(2));
        Assert.False(File.Exists(listFile));
        // Off Windows the Options dialog's Explorer registration is the null one.
        Assert.Same(NullExplorerContextMenuRegistration.Instance, ExplorerContextMenuRegistration.CreateDefault());
    }

    private static string _RepoRoot()
    {
        DirectoryInfo root = new(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(root.FullName, "Zenterel.sln")))
            root = root.Parent ?? throw new InvalidOperationException("Zenterel.sln not found above the test folder.");
        return root.FullName;
    }
}
