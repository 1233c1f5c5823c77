/*
 * Runs the command-line entry point in-process. Each test builds an input folder of numbered text
 * files under a temporary data root, where the constructor has saved an "Add x" preset. It then
 * calls Program.Main with the console streams redirected and checks the exit code, the captured
 * text and the resulting file names. The constructor and Dispose set and restore the data-root
 * override and XDG_CONFIG_HOME, so each test starts with a fresh preset store and licence folder.
 * The last test checks that the dialog's command text splits back into arguments that
 * CliArgs.Parse turns into the same request.
 */
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Serilog.Events;
using Zenterel.App.Cli;
using Zenterel.Engine.Config;
using Zenterel.Engine.ConsoleCommand;
using Zenterel.Engine.Presets;
using Zenterel.Models.Config;
using Zenterel.Models.Filters;
using Zenterel.Tests.Engine;

namespace Zenterel.Tests.Cli;

/// <summary>The program's Main runs in-process on the static config, logger, console and data root: nothing else runs meanwhile.</summary>
[CollectionDefinition(nameof(CliProgramTests), DisableParallelization = true)]
public sealed class CliProgramCollection;

/// <summary>
/// Joining the collection defined above keeps these tests from overlapping, since each one swaps
/// process-wide console streams, environment variables and static paths.
/// </summary>
[Collection(nameof(CliProgramTests))]
public sealed class CliProgramTests : IDisposable
{
    private readonly TempFolder _temp = new();
    /// <summary>
    /// Captured before the constructor overwrites it, so Dispose can put the caller's value back; a
    /// null value removes the variable again.
    /// </summary>
    private readonly string? _xdgConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

    public CliProgramTests()
    {
        // Set before the preset store is opened, so the preset saved below and the files Main
        // reads all live under the temp folder.
        EngineDataPaths.RootOverride = Path.Combine(_temp.Path, "data");
        // The licence file is looked for under the roaming folder: an empty one gives the Free tier.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_temp.Path, "roaming"));
        PresetManager presets = PresetManager.OpenDefault();
        // A one-step chain with the suffix filter's default "_x" suffix, which is why the tests
        // expect names such as f00.txt_x.
        presets.Upsert(new FilterPreset("Add x", TempFolder.Chain(new SuffixTestFilter())));
        presets.SavePresets();
    }

    public void Dispose()
    {
        EngineDataPaths.RootOverride = null;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _xdgConfigHome);
        // ConfigStore is static, so resetting it keeps whatever Main loaded from reaching the next
        // test.
        ConfigStore.Reset();
        _temp.Dispose();
    }

    /// <summary>
    /// Creates fileCount files named with a two-digit index (f00.txt, f01.txt, …) and returns their
    /// folder; with a count of 0 the folder is never created.
    /// </summary>
    private string Folder(int fileCount)
    {
        for (int index = 0; index < fileCount; index++)
            _temp.File($"in/f{index:00}.txt");
        return Path.Combine(_temp.Path, "in");
    }

    /// <summary>
    /// Swaps all three console streams for the call, so Main reads its answers from consoleInput
    /// and both output streams land in one buffer; the finally restores the originals even when
    /// Main throws.
    /// </summary>
    private static (int Code, string Output) Run(string consoleInput, params string[] args)
    {
        var output = new StringWriter();
        (TextWriter stdout, TextWriter stderr, TextReader stdin) = (Console.Out, Console.Error, Console.In);
        Console.SetOut(output);
        Console.SetError(output);
        Console.SetIn(new StringReader(consoleInput));
        try
        {
            return (Program.Main(args), output.ToString());
        }
        finally
        {
            Console.SetOut(stdout);
            Console.SetError(stderr);
            Console.SetIn(stdin);
        }
    }

    /// <summary>
    /// File names are sorted, so the assertions don't depend on directory enumeration order.
    /// </summary>
    private string[] Names() => [.. Directory.GetFiles(Path.Combine(_temp.Path, "in")).Select(Path.GetFileName).Order()!];

    [Fact]
    public void DryRunListsOldAndNewNamesAndRenamesNothing()
    {
        string folder = Folder(2);
        string json = Path.Combine(_temp.Path, "results.json");
        (int code, string output) = Run("", folder, "-p", "Add x", "--dry-run", "--json", json);
        Assert.Equal(0, code);
        Assert.Contains("f00.txt_x", output);
        Assert.Equal(["f00.txt", "f01.txt"], Names());
        Assert.True(JsonNode.Parse(File.ReadAllText(json))!["dryRun"]!.GetValue<bool>());
    }

    [Fact]
    public void RealRunRenamesWithTheSavedPreset()
    {
        (int code, _) = Run("", Folder(2), "-p", "Add x");
        Assert.Equal(0, code);
        Assert.Equal(["f00.txt_x", "f01.txt_x"], Names());
    }

    [Fact]
    public void ConfirmAsksForEachFile()
    {
        (int code, string output) = Run("y\nn\n", Folder(2), "-p", "Add x", "-c");
        // The input answers y to the first prompt and n to the second, so only f00.txt gets the
        // suffix.
        Assert.Equal(0, code);
        Assert.Contains("? [y/N]", output);
        Assert.Equal(["f00.txt_x", "f01.txt"], Names());
    }

    [Fact]
    public void UnknownPresetOrMissingValueIsAnError()
    {
        (int unknownCode, string unknownOutput) = Run("", Folder(1), "-p", "Nope");
        (int missingCode, string missingOutput) = Run("", Folder(1), "-p");
        // Both cases exit with code 2: an unknown preset name, and -p given as the last argument
        // with no value after it.
        Assert.Equal((2, 2), (unknownCode, missingCode));
        Assert.Contains("Unknown preset 'Nope'", unknownOutput);
        Assert.Contains("Missing value for -p.", missingOutput);
    }

    [Fact]
    public void FreeTierRefusesARealRunOfMoreThan20Files()
    {
        (int code, string output) = Run("", Folder(21), "-p", "Add x");
        // 21 files is one more than the Free tier allows, and the empty licence folder gives that
        // tier, so the run exits with 1 and renames none of them.
        Assert.Equal(1, code);
        Assert.Contains("at most 20 items", output);
        Assert.DoesNotContain(Names(), name => name.EndsWith("_x", StringComparison.Ordinal));
    }

    [Fact]
    public void TheDialogsCommandIsTheDocumentedTextAndParsesBack()
    {
        // The request mixes a plain path containing a space with a file-list source built from a
        // folder and a mask, and it turns on every flag, so the expected text shows each switch.
        string command = ConsoleCommandBuilder.Build(new ConsoleCommandRequest("/opt/z/mfrc", "GUI Preset",
            ["/scan dir", ConsoleCommandSources.FromFileList("/photos", "*.jpg")!], RenameListAddMode.FilesOnly,
            IncludeSubdirs: true, DryRun: true, ConfirmEachItem: true, ContinueOnRenameError: true));
        Assert.Equal("& \"/opt/z/mfrc\" \"/scan dir\" \"/photos/*.jpg\" -p \"GUI Preset\" --files no --folders yes -r --dry-run -c --continue-on-rename-error", command);
        // Splits the command the way a shell would: either a double-quoted run with doubled quotes
        // collapsed to one, or any run of non-space characters, so "/scan dir" stays one token.
        string[] tokens = [.. Regex.Matches(command, "\"((?:[^\"]|\"\")*)\"|(\\S+)")
            .Select(m => m.Groups[1].Success ? m.Groups[1].Value.Replace("\"\"", "\"") : m.Groups[2].Value)];
        Assert.Equal(["&", "/opt/z/mfrc"], tokens[..2]);

        CliArgs parsed = CliArgs.Parse(tokens[2..]);
        Assert.Equal(["/scan dir", "/photos/*.jpg"], parsed.Sources);
        // Record equality checks every parsed field at once, including the Information log level
        // used when no level option is given.
        Assert.Equal(new CliArgs(parsed.Sources, "GUI Preset", RenameListAddMode.FilesOnly, true, true, true, true, null,
            LogEventLevel.Information, false, null), parsed);
        // PowerShell expands $name inside double quotes, so a dollar in a path goes escaped.
        Assert.EndsWith(" \"/scan `$HOME\"", ConsoleCommandBuilder.Build(new ConsoleCommandRequest("/opt/z/mfrc", "",
            ["/scan $HOME"], RenameListAddMode.NoSubdirectories, false, false, false, false)));
    }
}
