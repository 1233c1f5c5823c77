using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Zenterel.Filters.Formatting.FormatString;
using Zenterel.App.Ui.Services.Help;

namespace Zenterel.App.Ui.ViewModels.FormatEditor;

/// <summary>
/// Resolves Help targets for the format token picker.
///
/// Helps are organized in a three-level hierarchy: one "Tokens" hub page, one page per token group, and either
/// an own help file or an anchor inside its group's page per token.
/// </summary>
internal static class FormatTokenHelp
{
    public const string HubFileName = "formatting-tokens.html";

    public const string GeneralGroupPath = "General";

    public const string LogicGroupPath = "Logic";

    private static readonly Dictionary<string, string> _groupPathToHelpFile = FormatTokenHelpMap.TokenGroupPathToHelpFile;

    private static readonly Dictionary<string, string> _canonicalNameToHelpFile = FormatTokenHelpMap.TokenCanonicalNameToHelpFile;

    /// <summary>
    /// Built on first use. ToDictionary throws if two catalog entries share a canonical name,
    /// ignoring case.
    /// </summary>
    private static readonly Lazy<Dictionary<string, FormatTokenCatalogEntry>> _canonicalNameToCatalogEntry =
        new(() => FormatTokenCatalog.Entries.ToDictionary(entry => entry.CanonicalName, StringComparer.OrdinalIgnoreCase));

    /// <summary>
    /// The full set of help HTML file names that must exist on disk.
    /// </summary>
    public static IReadOnlyList<string> AllHelpFileNames { get; } = [..FormatTokenHelpMap.AllRequiredHelpFileNames];

    /// <summary>Raised when a resolved target has no help file.</summary>
    public static event EventHandler<string>? HelpMissing;

    internal static HelpHost HelpHost { get; set; } = new();

    public static string ResolveHelpFileName(FormatTokenPickerNode? node)
    {
        // Token nodes resolve by canonical name, so they get their own page or anchor rather than
        // the group page.
        if (node?.Entry is { } entry)
            return ResolveHelpFileName(entry.CanonicalName);

        string? groupPath = _TryResolveGroupPath(node);

        if (groupPath is not null && _groupPathToHelpFile.TryGetValue(groupPath, out string? groupHelpFile))
            return groupHelpFile;

        return HubFileName;
    }

    /// <summary>
    /// Resolves a token's canonical name to its help page: that token's own help file if it has one,
    /// otherwise its anchor inside its group's page. Falls back to the hub.
    /// </summary>
    public static string ResolveHelpFileName(string? canonicalName)
    {
        if (string.IsNullOrWhiteSpace(canonicalName))
            return HubFileName;

        string trimmed = canonicalName.Trim();

        // A token's own help file wins over an anchor in its group's page.
        if (_canonicalNameToHelpFile.TryGetValue(trimmed, out string? ownHelpFile))
            return ownHelpFile;

        if (_canonicalNameToCatalogEntry.Value.TryGetValue(trimmed, out FormatTokenCatalogEntry? catalogEntry)
            && _groupPathToHelpFile.TryGetValue(catalogEntry.GroupPath, out string? groupHelpFile))
        {
            // The anchor uses the catalog's casing, not the caller's, because the catalog lookup
            // ignores case. Example: "upper" in a group page "text.html" gives "text.html#Upper".
            return $"{groupHelpFile}#{catalogEntry.CanonicalName}";
        }

        return HubFileName;
    }

    /// <summary>Opens Help for the resolved file (hub, group page or token page). Missing file → <see cref="HelpMissing"/>.</summary>
    public static void Open(FormatTokenPickerNode? node)
    {
        _OpenResolved(ResolveHelpFileName(node));
    }

    /// <summary>Opens Help for a token's canonical name (<see cref="ResolveHelpFileName(string?)"/>). Missing file → <see cref="HelpMissing"/>.</summary>
    public static void Open(string? canonicalName)
    {
        _OpenResolved(ResolveHelpFileName(canonicalName));
    }

    /// <summary>True when this token group has its own help page.</summary>
    public static bool TryGetGroupHelpFileName(string groupPath, [NotNullWhen(true)] out string? helpFileName)
    {
        return _groupPathToHelpFile.TryGetValue(groupPath, out helpFileName);
    }

    private static void _OpenResolved(string helpFileName)
    {
        if (HelpHost.TryOpen(helpFileName, out _))
            return;

        // The sender is null because the event is static.
        HelpMissing?.Invoke(null, helpFileName);
    }

    /// <summary>
    /// Picks the most specific token group path for this node, derived from the catalog
    /// <c>GroupPath</c> of the node or of its descendant tokens.
    /// </summary>
    private static string? _TryResolveGroupPath(FormatTokenPickerNode? node)
    {
        if (node is null)
            return null;

        if (node.Entry is { } entry)
            return entry.GroupPath;

        // Materialized so the count check and indexed access below see one enumeration.
        List<string> descendantGroupPaths = [.._DescendantLeafGroupPaths(node)];

        // A branch with no tokens beneath it has no group and falls back to the hub.
        if (descendantGroupPaths.Count == 0)
            return null;

        return _LongestCommonGroupPath(descendantGroupPaths);
    }

    private static IEnumerable<string> _DescendantLeafGroupPaths(FormatTokenPickerNode node)
    {
        if (node.Entry is { } entry)
        {
            // A token node is a leaf, so its children are never visited.
            yield return entry.GroupPath;
            yield break;
        }

        foreach (FormatTokenPickerNode child in node.Children)
        {
            foreach (string path in _DescendantLeafGroupPaths(child))
                yield return path;
        }
    }

    /// <summary>
    /// Takes the longest run of leading backslash-separated segments shared by all paths. Segments
    /// are trimmed and matched ignoring case, but the result keeps the first path's casing.
    /// Example: "Text\Case" and "text\Trim" give "Text".
    /// </summary>
    private static string _LongestCommonGroupPath(IReadOnlyList<string> groupPaths)
    {
        var segments = groupPaths
            .Select(path => path.Split('\\', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            .ToList();

        string[] first = segments[0];
        int prefixLength = first.Length;

        for (int i = 1; i < segments.Count; i++)
        {
            string[] current = segments[i];
            int index = 0;

            while (index < prefixLength && index < current.Length && string.Equals(first[index], current[index], StringComparison.OrdinalIgnoreCase))
                index++;

            prefixLength = index;

            // Once no segment is shared, no later path can lengthen the prefix, so the scan stops.
            if (prefixLength == 0)
                break;
        }

        return string.Join("\\", first.Take(prefixLength));
    }
}
