using System.Globalization;
using System.Text.Json;
using Zenterel.Engine.Config;

namespace Zenterel.Engine.RenameList;

/// <summary>One run in the rename log.</summary>
public sealed record RenameLogRunInfo(string Id, DateTime Time, string? PresetName, int Count);

/// <summary>
/// The rename log: one JSON file per GO in <see cref="Directory"/>, kept as the retention option says; a run can be
/// listed, read, erased or turned into its undo.
/// </summary>
public sealed class RenameLog
{
    private const string IdFormat = "yyyyMMdd-HHmmss-fff";

    private readonly Func<(RenameLogRetention Retention, int LimitedCount)> _retention;

    public RenameLog(string directory, Func<(RenameLogRetention, int)>? retention = null)
    {
        Directory = directory;
        _retention = retention ?? (() => (ConfigStore.Options.RenameLogRetention, ConfigStore.Options.RenameLogLimitedCount));
    }

    public static string DefaultDirectory => Path.Combine(EngineDataPaths.Root(), "RenameLog");

    public static RenameLog OpenDefault() => new(DefaultDirectory);

    public string Directory { get; }

    /// <summary>Writes the run (unless the log is disabled), then erases the oldest runs past the limit. Returns the run's id or null.</summary>
    public string? Write(RenameRun run)
    {
        (RenameLogRetention retention, int limit) = _retention();
        if (retention == RenameLogRetention.Disabled)
        {
            return null;
        }

        System.IO.Directory.CreateDirectory(Directory);
        string id = run.Time.ToString(IdFormat, CultureInfo.InvariantCulture);
        for (int n = 2; File.Exists(_PathOf(id)); n++)
        {
            id = run.Time.ToString(IdFormat, CultureInfo.InvariantCulture) + "-" + n;
        }

        File.WriteAllText(_PathOf(id), JsonSerializer.Serialize(run, ConfigStore.JsonOptions));
        if (retention == RenameLogRetention.Limited)
        {
            foreach (RenameLogRunInfo old in List().Skip(Math.Max(limit, 1)))
            {
                Erase(old.Id);
            }
        }

        return id;
    }

    /// <summary>The runs, newest first.</summary>
    public IReadOnlyList<RenameLogRunInfo> List()
    {
        if (!System.IO.Directory.Exists(Directory))
        {
            return [];
        }

        return [.. System.IO.Directory.EnumerateFiles(Directory, "*.json")
            .Select(file => Path.GetFileNameWithoutExtension(file))
            .Order(StringComparer.Ordinal).Reverse()
            .Select(id => (Id: id, Run: _TryRead(id)))
            .Where(x => x.Run is not null)
            .Select(x => new RenameLogRunInfo(x.Id, x.Run!.Time, x.Run.PresetName, x.Run.Entries.Count))];
    }

    public RenameRun Read(string id) =>
        JsonSerializer.Deserialize<RenameRun>(File.ReadAllText(_PathOf(id)), ConfigStore.JsonOptions)
        ?? throw new JsonException($"Rename log {id} is empty.");

    public bool Erase(string id)
    {
        string path = _PathOf(id);
        if (!File.Exists(path))
        {
            return false;
        }

        File.Delete(path);
        return true;
    }

    public void EraseAll() => List().ToList().ForEach(info => Erase(info.Id));

    /// <summary>The run that undoes run <paramref name="id"/>; carry it out with <see cref="RenameRun.Execute"/>.</summary>
    public RenameRun PrepareUndo(string id) => Read(id).Inverse();

    private string _PathOf(string id) => Path.Combine(Directory, Path.GetFileName(id) + ".json");

    private RenameRun? _TryRead(string id)
    {
        try
        {
            return Read(id);
        }
        catch (Exception ex) when (ex is JsonException or IOException)
        {
            return null;
        }
    }
}
