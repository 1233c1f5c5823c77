/*
 * Keeps the saved filter chains in memory as an ordered list plus a name index, and fills both at
 * construction from each *.json file in the directory, skipping with a logged warning any file
 * that cannot be read. Upsert and Remove keep the list and the dictionary in step. Remove deletes
 * the preset's file at once, while additions and changes reach disk only when SavePresets is
 * called. ToJson and FromJson convert a preset to and from a {name, steps} object, and FilterJson
 * handles each step's options.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using Serilog;
using Zenterel.Engine.Config;
using Zenterel.Engine.Filters;
using Zenterel.Models.Filters;

namespace Zenterel.Engine.Presets;

/// <summary>
/// The saved filter chains: one JSON file per preset in <see cref="Directory"/>, each step stored as
/// {enabled, type (BaseFilter.Type), options (every option of the filter)}.
/// </summary>
public sealed class PresetManager
{
    public const string FileExtension = ".json";

    private readonly List<FilterPreset> _presets = [];
    /// <summary>
    /// Ordinal comparison, so names that differ only by case are separate presets with separate
    /// files.
    /// </summary>
    private readonly Dictionary<string, FilterPreset> _nameToPreset = new(StringComparer.Ordinal);

    public PresetManager(string directory)
    {
        Directory = directory;
        if (System.IO.Directory.Exists(directory))
        {
            // Files load in ordinal name order; if two files carry the same preset name, the later
            // one replaces the earlier through Upsert but keeps the earlier one's list position.
            foreach (string file in System.IO.Directory.EnumerateFiles(directory, "*" + FileExtension).Order(StringComparer.Ordinal))
            {
                _TryLoad(file);
            }
        }
    }

    public static string DefaultDirectory => Path.Combine(EngineDataPaths.Root(), "Presets");

    public static PresetManager OpenDefault() => new(DefaultDirectory);

    public string Directory { get; }

    public IReadOnlyList<FilterPreset> Presets => _presets;

    public IReadOnlyDictionary<string, FilterPreset> NameToPreset => _nameToPreset;

    /// <summary>Adds the preset, or replaces the one with its name (in place).</summary>
    public void Upsert(FilterPreset preset)
    {
        ArgumentNullException.ThrowIfNull(preset);
        // Replacing at the found index keeps the list order stable when a preset is edited and
        // saved again.
        int index = _presets.FindIndex(p => p.Name == preset.Name);
        if (index >= 0)
        {
            _presets[index] = preset;
        }
        else
        {
            _presets.Add(preset);
        }

        _nameToPreset[preset.Name] = preset;
    }

    public bool Remove(string name)
    {
        if (!_nameToPreset.Remove(name))
        {
            return false;
        }

        _presets.RemoveAll(p => p.Name == name);
        // File.Delete does nothing when the file is absent, for example for a preset added by
        // Upsert but never saved.
        File.Delete(FilePathFor(name));
        return true;
    }

    /// <summary>Writes every preset to its file.</summary>
    public void SavePresets()
    {
        // The constructor accepts a missing directory, so it is created here before the first
        // write.
        System.IO.Directory.CreateDirectory(Directory);
        foreach (FilterPreset preset in _presets)
        {
            File.WriteAllText(FilePathFor(preset.Name), ToJson(preset).ToJsonString(FilterJson.Options));
        }
    }

    public string FilePathFor(string presetName)
    {
        char[] invalid = Path.GetInvalidFileNameChars();
        // Invalid file-name characters and the backslash become '_', so on Windows "a:b\c" is
        // stored as "a_b_c.json".
        string safe = new([.. presetName.Select(c => invalid.Contains(c) || c == '\\' ? '_' : c)]);
        return Path.Combine(Directory, safe + FileExtension);
    }

    public static JsonObject ToJson(FilterPreset preset) => new()
    {
        ["name"] = preset.Name,
        ["steps"] = new JsonArray([.. preset.Chain.Steps.Select(step => (JsonNode)new JsonObject
        {
            ["enabled"] = step.Enabled,
            ["type"] = step.Filter.Type,
            ["options"] = FilterJson.ToJson(step.Filter),
        })]),
    };

    /// <summary>Reads a preset; steps of an unknown filter type are left out and named in <paramref name="warnings"/>.</summary>
    public static FilterPreset FromJson(JsonObject json, List<string> warnings)
    {
        // A missing name throws JsonException, which _TryLoad catches; a missing steps array
        // yields an empty chain.
        string name = json["name"]?.GetValue<string>() ?? throw new JsonException("A preset without a name.");
        var steps = new List<FilterChainStep>();
        foreach (JsonObject step in (json["steps"]?.AsArray() ?? []).OfType<JsonObject>())
        {
            // A missing type becomes "", which the registry lookup rejects, so the step is dropped
            // with a warning.
            string type = step["type"]?.GetValue<string>() ?? string.Empty;
            if (!FilterTypeRegistry.TryGetClass(type, out Type filterClass))
            {
                warnings.Add($"Preset '{name}': unknown filter type '{type}' left out.");
                continue;
            }

            JsonObject options = step["options"] as JsonObject ?? [];
            // A missing "enabled" means the step is on; FilterJson receives a copy, so the source
            // object stays as it was.
            steps.Add(new FilterChainStep(step["enabled"]?.GetValue<bool>() ?? true, FilterJson.FromJson(filterClass, (JsonObject)options.DeepClone())));
        }

        return new FilterPreset(name, new FilterChain(steps));
    }

    private void _TryLoad(string file)
    {
        try
        {
            var warnings = new List<string>();
            FilterPreset preset = FromJson(JsonNode.Parse(File.ReadAllText(file))!.AsObject(), warnings);
            warnings.ForEach(w => Log.Warning("{Warning} ({File})", w, file));
            Upsert(preset);
        }
        catch (Exception ex) when (ex is JsonException or InvalidOperationException or IOException)
        {
            // Only this file is skipped; the constructor goes on loading the rest.
            Log.Warning(ex, "Preset file {File} could not be read", file);
        }
    }
}
