using System.Text.Json;
using System.Text.Json.Nodes;
using Serilog;
using Zenterel.Engine.Config;
using Zenterel.Engine.Filters;
using Zenterel.Models.Filters;

namespace Zenterel.Engine.Presets;

/// <summary>Per-filter saved defaults ("Save as default"), kept in the config file by <see cref="BaseFilter.Type"/>.</summary>
public sealed class FilterDefaultsStore
{
    private readonly Dictionary<string, JsonObject> _typeToOptions;
    private readonly Action _save;

    private FilterDefaultsStore(Dictionary<string, JsonObject> typeToOptions, Action save)
    {
        _typeToOptions = typeToOptions;
        _save = save;
    }

    public static FilterDefaultsStore FromConfigStore() => new(ConfigStore.FilterDefaults, ConfigStore.Save);

    /// <summary>A new filter of <paramref name="filterClass"/>: the saved default when there is one, else the class's own defaults.</summary>
    public BaseFilter CreateDefault(Type filterClass)
    {
        BaseFilter fresh = FilterTypeRegistry.CreateDefault(filterClass);
        if (!_typeToOptions.TryGetValue(fresh.Type, out JsonObject? saved))
        {
            return fresh;
        }

        try
        {
            return FilterJson.FromJson(filterClass, (JsonObject)saved.DeepClone());
        }
        catch (JsonException ex)
        {
            Log.Warning(ex, "Saved defaults of {FilterType} could not be read", fresh.Type);
            return fresh;
        }
    }

    public T CreateDefault<T>() where T : BaseFilter, new() => (T)CreateDefault(typeof(T));

    public bool HasSavedDefault(string filterType) => _typeToOptions.ContainsKey(filterType);

    /// <summary>Remembers <paramref name="filter"/>'s options as the default of its type and saves the config file.</summary>
    public void SaveAsDefault(BaseFilter filter)
    {
        _typeToOptions[filter.Type] = FilterJson.ToJson(filter);
        _save();
    }

    /// <summary>Forgets the saved default of <paramref name="filterType"/> and saves the config file.</summary>
    public void ResetToBuiltIn(string filterType)
    {
        if (_typeToOptions.Remove(filterType))
        {
            _save();
        }
    }
}
