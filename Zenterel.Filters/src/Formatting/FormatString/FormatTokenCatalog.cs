using System.Reflection;
using Zenterel.Filters.Formatting.Tokens;

namespace Zenterel.Filters.Formatting.FormatString;

/// <summary>
/// Every token class of this assembly (each non-abstract <see cref="IFormatToken"/> with a parameterless
/// constructor), with its catalog row from <see cref="FormatTokenInfoAttribute"/> and
/// <see cref="ICatalogLabeledFormatToken"/>. Names are looked up ignoring case.
/// </summary>
public static class FormatTokenCatalog
{
    private static readonly Lazy<(IReadOnlyList<FormatTokenCatalogEntry> Entries, Dictionary<string, FormatTokenCatalogEntry> ByName)> _catalog =
        new(_Build);

    /// <summary>Catalog rows ordered by group path, then display name.</summary>
    public static IEnumerable<FormatTokenCatalogEntry> Entries => _catalog.Value.Entries;

    /// <summary>Finds a token by any of its names, ignoring case.</summary>
    public static bool TryGet(string name, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out FormatTokenCatalogEntry? entry) =>
        _catalog.Value.ByName.TryGetValue(name, out entry);

    /// <summary>The canonical name for a known name or alias; otherwise the name lower-cased.</summary>
    public static string CanonicalNameOf(string name) =>
        TryGet(name, out var entry) ? entry.CanonicalName : name.ToLowerInvariant();

    /// <summary>
    /// The conservative "does this text likely hold tokens" test: true when a '&lt;' is followed by a name the catalog
    /// knows (<c>&lt;file-name&gt;</c>, <c>&lt;counter:…</c>, an unclosed <c>&lt;file-name</c>). Text such as "a &lt; b" or
    /// "&lt;draft&gt;" is not likely tokens.
    /// </summary>
    public static bool LikelyHoldsTokens(string? text)
    {
        if (string.IsNullOrEmpty(text))
            return false;
        for (int i = text.IndexOf('<'); i >= 0 && i < text.Length - 1; i = text.IndexOf('<', i + 1))
        {
            int j = i + 1;
            while (j < text.Length && FormatStringSyntax.IsNameChar(text[j]))
                j++;
            if (j > i + 1 && TryGet(text[(i + 1)..j], out _))
                return true;
        }

        return false;
    }

    private static (IReadOnlyList<FormatTokenCatalogEntry>, Dictionary<string, FormatTokenCatalogEntry>) _Build()
    {
        var entries = new List<FormatTokenCatalogEntry>();
        foreach (Type type in typeof(FormatTokenCatalog).Assembly.GetTypes())
        {
            if (type.IsAbstract || type.IsInterface || !typeof(IFormatToken).IsAssignableFrom(type)
                || type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, Type.EmptyTypes) is null)
                continue;
            var token = (IFormatToken)Activator.CreateInstance(type, nonPublic: true)!;
            var info = type.GetCustomAttribute<FormatTokenInfoAttribute>();
            var labeled = token as ICatalogLabeledFormatToken;
            string canonical = token.Names[0];
            entries.Add(new FormatTokenCatalogEntry(
                token,
                info?.DisplayName ?? labeled?.CatalogLabel ?? canonical,
                info?.Group ?? _GroupFromNamespace(type),
                info?.ShortDescription ?? labeled?.CatalogTip ?? string.Empty,
                info?.Initial ?? canonical));
        }

        entries.Sort((a, b) =>
        {
            int byGroup = string.Compare(a.GroupPath, b.GroupPath, StringComparison.OrdinalIgnoreCase);
            return byGroup != 0 ? byGroup : string.Compare(a.DisplayName, b.DisplayName, StringComparison.OrdinalIgnoreCase);
        });
        var byName = new Dictionary<string, FormatTokenCatalogEntry>(StringComparer.OrdinalIgnoreCase);
        foreach (var entry in entries)
        {
            foreach (string name in entry.Names)
            {
                if (!byName.TryAdd(name, entry))
                    throw new InvalidOperationException($"Format token name '{name}' is declared twice.");
            }
        }

        return (entries, byName);
    }

    /// <summary>Tokens without a group get one from their namespace below <c>…Formatting.Tokens</c>: <c>Tokens.Image.Exif</c> gives <c>Image\Exif</c>.</summary>
    private static string _GroupFromNamespace(Type type)
    {
        const string root = "Zenterel.Filters.Formatting.Tokens";
        string ns = type.Namespace ?? root;
        return ns.Length > root.Length + 1 && ns.StartsWith(root + ".", StringComparison.Ordinal)
            ? ns[(root.Length + 1)..].Replace('.', '\\')
            : "General";
    }
}
