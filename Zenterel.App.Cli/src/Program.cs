/*
 * Main parses arguments and loads configuration before logging starts, so those failures go to
 * standard error with the usage text. _Run looks up the preset, adds and previews the sources, and
 * asks the licence whether the change count may be committed. It then commits or simulates, logs
 * each result, optionally writes JSON, and turns the outcome into an exit code.
 */
using Serilog;
using Zenterel.App.Ui.Services.License;
using Zenterel.Engine.Config;
using Zenterel.Engine.License;
using Zenterel.Engine.Logging;
using Zenterel.Engine.Presets;
using Zenterel.Engine.RenameList;
using Zenterel.Filters;
using Zenterel.Models;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.App.Cli;

/// <summary>
/// The command-line renamer: adds the sources to a Rename List, previews them under a saved preset, and renames
/// (or only reports, with --dry-run). Exit code 0 = done, 1 = a rename failed or the licence refused the run, 2 = bad arguments.
/// </summary>
internal static class Program
{
    internal static int Main(string[] args)
    {
        CliArgs options;
        try
        {
            options = CliArgs.Parse(args);
            // This sits inside the same try as parsing, so a UserException from loading the config
            // file also prints the usage and exits with 2.
            ConfigStore.Load(options.ConfigPath);
        }
        catch (UserException ex)
        {
            Console.Error.WriteLine(ex.Message);
            Console.Error.WriteLine(CliArgs.Usage);
            return 2;
        }

        CliLogging.Start(options.LogLevel, options.ShowLogLevels);
        try
        {
            return _Run(options);
        }
        catch (UserException ex)
        {
            // Once logging has started, the usage text is no longer printed. Exceptions other than
            // UserException leave Main, but LogSession.Shutdown still runs.
            Log.Error("{Message}", ex.Message);
            return 2;
        }
        finally
        {
            LogSession.Shutdown();
        }
    }

    private static int _Run(CliArgs options)
    {
        // Presets name 007's filters, and the filter registry finds them only in loaded assemblies.
        _ = typeof(StringFilter).Assembly;
        PresetManager presets = PresetManager.OpenDefault();
        if (!presets.NameToPreset.TryGetValue(options.PresetName, out FilterPreset? preset))
            throw new UserException($"Unknown preset '{options.PresetName}' (presets are read from {presets.Directory}).");

        var list = new RenameList();
        RenameListAddResult added = list.Add(options.Sources,
            RenameListAddOptions.FromConfig() with { AddMode = options.AddMode, IncludeSubfolders = options.IncludeSubfolders });
        // Any missing source stops the run before anything is previewed or renamed, and Main turns
        // this into exit code 2.
        if (added.Missing.Count > 0)
            throw new UserException($"Not found: {string.Join(", ", added.Missing)}");

        list.Preview(preset.Chain);
        int ready = list.Items.Count(i => i.Status == RenameStatus.Ready);
        Log.Information("{Count} items added, {Ready} to change with preset {Preset}", list.Items.Count, ready, preset.Name);

        using (LicenseService licence = LicenseServiceFactory.CreateForProduction())
        {
            // The cap is checked against the count of Ready items from the preview. A refusal
            // returns 1 before Commit is reached.
            if (!licence.Entitlement.IsCommitAllowed(options.DryRun, RenameCommitCapMode.Capped, ready))
            {
                Log.Error("The Free edition renames at most {Cap} items in one run, and this run has {Ready}. Unlock Pro in the desktop app, or check the run with --dry-run.",
                    LicenseConstants.FreeItemCountCap, ready);
                return 1;
            }
        }

        // The confirmation callback is passed only with -c; otherwise Commit gets null.
        RenameCommitResult result = list.Commit(new RenameCommitOptions(options.ContinueOnRenameError, options.DryRun, preset.Name,
            options.ConfirmEachItem ? _ConfirmAtConsole : null));
        // Success is logged as information, and Error or NoChangeError as errors. Every other
        // status is logged only at debug level, so at the default information level unchanged
        // items stay hidden.
        foreach (RenameResultItem item in result.Results)
        {
            if (item.Status == RenameStatus.Success)
                Log.Information("{Old} -> {New}", item.OriginalPath, item.NewPath);
            else if (item.Status is RenameStatus.Error or RenameStatus.NoChangeError)
                Log.Error("{Old}: {Message}", item.OriginalPath, item.Message);
            else
                Log.Debug("{Old}: unchanged {Message}", item.OriginalPath, item.Message);
        }

        if (options.JsonPath is not null)
            RenameResultJsonWriter.WriteFile(options.JsonPath, preset.Name, options.DryRun, result.Results);
        Log.Information(options.DryRun ? "Dry run: {Successes} would change, {Errors} errors; nothing was renamed" : "{Successes} changed, {Errors} errors",
            result.Successes, result.Errors);
        // Errors count in a dry run too, so a dry run that would fail also exits with 1.
        return result.Errors > 0 ? 1 : 0;
    }

    private static bool _ConfirmAtConsole(RenameItem item)
    {
        Console.Write($"Rename {item.Original.FullPath} -> {item.Preview.FullPath}? [y/N] ");
        // A null line (end of input), an empty answer, or anything other than y or yes declines
        // the item; case and surrounding spaces are ignored.
        return Console.ReadLine()?.Trim().ToLowerInvariant() is "y" or "yes";
    }
}
