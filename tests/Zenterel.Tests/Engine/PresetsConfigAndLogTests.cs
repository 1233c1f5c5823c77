/*
 * Round-trips presets, per-filter defaults, the config file and a log session through disk. The
 * first test saves and reloads a chain and a filter default. The second points the data root at a
 * temp folder and checks where the config, logs and presets end up. It restores the static state
 * in finally, so later tests in the collection start clean.
 */
using Serilog;
using Serilog.Events;
using Zenterel.Engine.Config;
using Zenterel.Engine.Logging;
using Zenterel.Engine.Presets;
using Zenterel.Models.Config;
using Zenterel.Models.Filters;

namespace Zenterel.Tests.Engine;

/// <summary>These tests share the static ConfigStore and logger, so they live in one class (run one after another).</summary>
[Collection(Zenterel.Tests.Ui.EngineStaticState.Name)]
public class PresetsConfigAndLogTests
{
    [Fact]
    public void PresetsAndDefaultsSurviveAReload()
    {
        using var temp = new TempFolder();
        // A non-default Suffix and a Target give the record equality below extra fields that must
        // survive serialization.
        var filter = new SuffixTestFilter { Suffix = "_y", Target = new AncestorFolderTarget(2) };
        var presets = new PresetManager(temp.Path + "/presets");
        presets.Upsert(new FilterPreset("Mine/1", TempFolder.Chain(new UpperNameTestFilter(), filter)));
        presets.SavePresets();

        FilterPreset reloaded = new PresetManager(temp.Path + "/presets").NameToPreset["Mine/1"];
        Assert.Equal([new UpperNameTestFilter(), filter], reloaded.Chain.Steps.Select(s => s.Filter));

        string config = temp.Path + "/config.json";
        // Loading again after SaveAsDefault proves the default was written to config.json and not
        // only kept in memory.
        ConfigStore.Load(config);
        FilterDefaultsStore.FromConfigStore().SaveAsDefault(filter);
        ConfigStore.Load(config);
        Assert.Equal(filter, FilterDefaultsStore.FromConfigStore().CreateDefault<SuffixTestFilter>());
    }

    [Fact]
    public void ConfigAndLogFilesAreWrittenUnderTheDataRoot()
    {
        using var temp = new TempFolder();
        EngineDataPaths.RootOverride = temp.Path;
        try
        {
            // With a null path the store uses its default file, which the FileName assertion below
            // finds under the overridden root.
            ConfigStore.Load(null);
            ConfigStore.Options.AddMode = RenameListAddMode.FilesAndFolders;
            ConfigStore.Options.SuppressedConfirmations.Add(ConfirmationKind.UndoRename);
            ConfigStore.EnsureDefaultFile(null);
            ConfigStore.Load(null);
            Assert.Equal(RenameListAddMode.FilesAndFolders, ConfigStore.Options.AddMode);
            // ShouldConfirm returning false after the reload shows that the suppressed
            // confirmation was written to the file.
            Assert.False(ConfirmationPolicy.ShouldConfirm(ConfirmationKind.UndoRename));

            LogSession.Start(LogEventLevel.Information, ConfigStore.Log, LogPaths.CliDefaultDirectoryPath);
            Log.Information("hello from the test");
            // Shut down before reading the file, so buffered events are flushed and the log file
            // is closed.
            LogSession.Shutdown();

            string logFile = Assert.Single(Directory.GetFiles(Path.Combine(temp.Path, "Logs", "Cli"), "zenterel-*.log"));
            Assert.Contains("hello from the test", File.ReadAllText(logFile));
            Assert.True(File.Exists(Path.Combine(temp.Path, ConfigStore.FileName)));
            Assert.Equal(Path.Combine(temp.Path, "Presets"), PresetManager.DefaultDirectory);
        }
        finally
        {
            EngineDataPaths.RootOverride = null;
            ConfigStore.Reset();
        }
    }
}
