/*
 * Turns the console's argument list into a CliArgs in one left-to-right pass. Options set locals,
 * option values come from the following argument, and any other argument that does not look like
 * an option becomes a source. Checks that depend on several options run only after the pass: the
 * file/folder choice, at least one source, and a preset. Every failure is a UserException carrying
 * a message meant for the user.
 */
using Serilog.Events;
using Zenterel.Models;
using Zenterel.Models.Config;
using Zenterel.Utils;

namespace Zenterel.App.Cli;

/// <summary>The command line that the desktop app's console command dialog writes (ConsoleCommandBuilder), parsed.</summary>
internal sealed record CliArgs(
    IReadOnlyList<string> Sources,
    string PresetName,
    RenameListAddMode AddMode,
    bool IncludeSubfolders,
    bool DryRun,
    bool ConfirmEachItem,
    bool ContinueOnRenameError,
    string? ConfigPath,
    LogEventLevel LogLevel,
    bool ShowLogLevels,
    string? JsonPath)
{
    internal const string Usage =
        "Usage: mfrc <folder | file | folder/mask>... -p <preset> [--files yes|no] [--folders yes|no] [-r] [--dry-run] [-c]\n" +
        "            [--continue-on-rename-error] [--config <config.json>] [--json <results.json>]\n" +
        "            [--log-level verbose|debug|information|warning|error|fatal] [--show-log-levels]";

    /// <summary>Throws <see cref="UserException"/> for an unknown option, a missing or bad value, no source or no preset.</summary>
    internal static CliArgs Parse(IReadOnlyList<string> args)
    {
        var sources = new List<string>();
        string? preset = null, config = null, json = null;
        bool? files = null, folders = null;
        bool subfolders = false, dryRun = false, confirm = false, keepGoing = false, showLevels = false;
        var level = LogEventLevel.Information;
        for (int i = 0; i < args.Count; i++)
        {
            string option = args[i];
            // Takes the next argument as this option's value and advances i so the loop skips it.
            // A next argument that starts with a dash is not taken, so "-p -r" fails with Missing
            // value for -p.
            string Value() => i + 1 < args.Count && !args[i + 1].StartsWith('-') ? args[++i] : throw new UserException($"Missing value for {option}.");
            // The comparison ignores case, so "YES" and "No" are both accepted.
            bool YesNo() => Value().ToLowerInvariant() switch
            {
                "yes" => true,
                "no" => false,
                var other => throw new UserException($"{option} takes yes or no, not '{other}'."),
            };

            // Repeating an option is not an error and the later value wins; for example, "-p A -p
            // B" runs preset B.
            switch (option)
            {
                case "-p": preset = Value(); break;
                case "--files": files = YesNo(); break;
                case "--folders": folders = YesNo(); break;
                case "-r": subfolders = true; break;
                case "--dry-run": dryRun = true; break;
                case "-c": confirm = true; break;
                case "--continue-on-rename-error": keepGoing = true; break;
                case "--config": config = Value(); break;
                case "--json": json = Value(); break;
                case "--show-log-levels": showLevels = true; break;
                case "--log-level":
                    string name = Value();
                    // Enum.TryParse also accepts numbers, so "--log-level 9" parses but is then
                    // rejected by IsDefined. A name such as "warning" passes in any letter case.
                    if (!Enum.TryParse(name, ignoreCase: true, out level) || !Enum.IsDefined(level))
                        throw new UserException($"Unknown log level '{name}'.");
                    break;
                // A lone "-" has length 1, so it falls through to the sources like any other name.
                case var unknown when unknown.Length > 1 && unknown.StartsWith('-'):
                    throw new UserException($"Unknown option {unknown}.");
                default: sources.Add(option); break;
            }
        }

        // No flags: the files inside each folder (the builder writes nothing for NoSubdirectories).
        RenameListAddMode addMode = RenameListAddMode.NoSubdirectories.WithIncludes(files, folders)
            ?? throw new UserException("--files no --folders no would add nothing.");
        // These checks run after the add-mode check, so "--files no --folders no" with no sources
        // reports the add mode first.
        if (sources.Count == 0)
            throw new UserException("Name at least one folder, file or folder/mask to rename.");
        if (preset.IsBlank())
            throw new UserException("Name the preset to run with -p <preset>.");
        return new(sources, preset!, addMode, subfolders, dryRun, confirm, keepGoing, config, level, showLevels, json);
    }
}
