/*
 * Maps each filter's Type string to its class, built lazily under a lock by scanning all loaded
 * assemblies after first loading the Zenterel assemblies that loaded Zenterel assemblies
 * reference. Each candidate is instantiated with its parameterless constructor to read its Type. A
 * failed lookup triggers one rescan, which rebuilds the map only when the number of loaded
 * assemblies has changed since the last build.
 */
using System.Reflection;
using Zenterel.Models.Filters;

namespace Zenterel.Engine.Filters;

/// <summary>
/// Every concrete filter class by its <see cref="BaseFilter.Type"/>: non-abstract <see cref="BaseFilter"/> subclasses
/// with a parameterless constructor found in the loaded assemblies (and the Zenterel assemblies they reference).
/// </summary>
public static class FilterTypeRegistry
{
    private static readonly object s_lock = new();
    private static Dictionary<string, Type>? s_typeToClass;
    /// <summary>
    /// The assembly count at the last build; a rescan with the same count reuses the cached map.
    /// </summary>
    private static int s_assemblyCount;

    public static bool TryGetClass(string filterType, out Type filterClass)
    {
        if (_Map().TryGetValue(filterType, out filterClass!))
        {
            return true;
        }

        // A filter assembly loaded since the last scan: look again once.
        return _Map(rescan: true).TryGetValue(filterType, out filterClass!);
    }

    /// <summary>
    /// Returns the keys of the current map without a rescan.
    /// </summary>
    public static IReadOnlyCollection<string> KnownTypes => _Map().Keys;

    /// <summary>A new filter with its default options.</summary>
    public static BaseFilter CreateDefault(Type filterClass) => (BaseFilter)Activator.CreateInstance(filterClass)!;

    private static Dictionary<string, Type> _Map(bool rescan = false)
    {
        lock (s_lock)
        {
            if (s_typeToClass is null || rescan)
            {
                // Referenced Zenterel assemblies are loaded before listing, so filter classes in
                // assemblies not yet loaded are found too.
                _LoadReferencedZenterelAssemblies();
            }

            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            // For example, when a rescan finds 12 assemblies and the last build also saw 12, the
            // cached map is returned and the lookup still misses.
            if (s_typeToClass is not null && !(rescan && assemblies.Length != s_assemblyCount))
            {
                return s_typeToClass;
            }

            var map = new Dictionary<string, Type>(StringComparer.Ordinal);
            foreach (Type type in assemblies.SelectMany(_LoadableTypes))
            {
                if (type.IsAbstract || !typeof(BaseFilter).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) is null)
                {
                    continue;
                }

                try
                {
                    // TryAdd keeps the first class found for a Type string and ignores later ones.
                    map.TryAdd(CreateDefault(type).Type, type);
                }
                catch (Exception ex) when (ex is TargetInvocationException or MissingMethodException)
                {
                    // A filter whose defaults cannot be built is left out of presets.
                }
            }

            s_assemblyCount = assemblies.Length;
            return s_typeToClass = map;
        }
    }

    private static IEnumerable<Type> _LoadableTypes(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException ex)
        {
            // When some types fail to load, the rest are kept and the null entries dropped.
            return ex.Types.Where(t => t is not null)!;
        }
    }

    private static void _LoadReferencedZenterelAssemblies()
    {
        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name?.StartsWith("Zenterel", StringComparison.Ordinal) == true))
        {
            foreach (AssemblyName reference in assembly.GetReferencedAssemblies().Where(r => r.Name?.StartsWith("Zenterel", StringComparison.Ordinal) == true))
            {
                try
                {
                    // A referenced assembly that cannot be found or loaded raises an IOException
                    // and is skipped, so the scan goes on.
                    Assembly.Load(reference);
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
