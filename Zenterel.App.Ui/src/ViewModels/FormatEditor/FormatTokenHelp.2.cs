using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Zenterel.App.Ui.Services.Help;
using Zenterel.Filters.Formatting.FormatString;

namespace Zenterel.App.Ui.ViewModels.FormatEditor;

/// <summary>
/// Resolves format-token picker nodes (sub-categories, leaf tokens) to their corresponding
/// bundled help page and surfaces a single <see cref="Open"/> entry point.
/// </summary>
internal static class FormatTokenHelp
{
	/// <summary>Bundled hub help-file name.</summary>
	public const string HubFileName = "formatting-tokens.html";

	/// <summary>Group path of the general token category.</summary>
	public const string GeneralGroupPath = "General";

	/// <summary>
	/// Lookup from a format-token group-path string to the bundled help-file name.
	/// </summary>
	private static readonly Dictionary<string, string> _groupPathToHelpFile = new(StringComparer.OrdinalIgnoreCase)
	{
		["Data"] = "format-season.html",
		["Time"] = "format-race-time.html",
		["Time\\Clock"] = "format-race-time.html",
		["Time\\Counter"] = "format-race-time.html",
		["Time\\Trial"] = "format-race-time.html",
		["Driver"] = "format-driver-name.html",
		["Driver\\Name"] = "format-driver-name.html",
		["Driver\\Part"] = "format-driver-name.html",
		["Driver\\Bib Number"] = "format-driver-name.html",
		["Car"] = "format-car-identifier.html",
		["Control"] = "format-control.html",
		["Geo"] = "format-geo.html",
		["Geo\\Offset"] = "format-geo.html",
		["Geo\\Map Position"] = "format-geo.html",
		["Geo\\Map Bounds"] = "format-geo.html",
		["Geo\\Map Size"] = "format-geo.html",
		["Split"] = "format-split.html",
		["Split\\Mapping"] = "format-split.html",
		["Split\\Distance"] = "format-split.html",
		["Split\\Distance\\Conversion"] = "format-split.html",
		["Split\\Distance\\Unit"] = "format-split.html",
		["Split\\Network Hop"] = "format-split.html"
	};

	/// <summary>File names of all bundled pages (hub and category pages).</summary>
	public static IReadOnlyList<string> AllHelpFileNames { get; } =
	[
		FormatTokenCatalogMetadata.HubFileName,
		.. FormatTokenCatalogMetadata.AllCategories.Select(static category => category.HelpFileName)
	];

	/// <summary>Raised when a help-file lookup succeeds but the bundled file cannot be opened.</summary>
	public static event EventHandler<string>? HelpMissing;

	/// <summary>
	/// Help host supplied by the host application during startup.
	/// </summary>
	internal static HelpHost? HelpHost { get; set; }

	/// <summary>Resolves a picker node to its bundled help-file name (or the hub if unresolvable).</summary>
	public static string ResolveHelpFileName(FormatTokenPickerNode node)
	{
		string? groupPath = TryResolveGroupPath(node);
		if (groupPath is not null && _groupPathToHelpFile.TryGetValue(groupPath, out string? helpFileName))
			return helpFileName;

		return HubFileName;
	}

	/// <summary>Opens the resolved help page; raises <see cref="HelpMissing"/> when it cannot be opened.</summary>
	public static void Open(FormatTokenPickerNode node)
	{
		string helpFileName = ResolveHelpFileName(node);
		if (HelpHost.TryOpen(helpFileName, out _))
			return;

		HelpMissing?.Invoke(null, helpFileName);
	}

	/// <summary>
	/// Looks up the bundled help-file name for a category's full group path.
	/// </summary>
	public static bool TryGetGroupHelpFileName(string groupPath, [NotNullWhen(true)] out string? helpFileName)
		=> _groupPathToHelpFile.TryGetValue(groupPath, out helpFileName);

	/// <summary>
	/// Returns the canonical group-path for a picker node, or null when no leaf descendant carries one.
	/// Leaves preempt categories; categories take the longest common prefix across their token descendants.
	/// </summary>
	private static string? TryResolveGroupPath(FormatTokenPickerNode? node)
	{
		if (node is null)
			return null;

		if (node.Entry is { } entry)
			return entry.GroupPath;

		List<string> descendantGroupPaths = DescendantLeafGroupPaths(node).ToList();
		if (descendantGroupPaths.Count is 0)
			return null;

		return LongestCommonGroupPath(descendantGroupPaths);
	}

	private static IEnumerable<string> DescendantLeafGroupPaths(FormatTokenPickerNode node)
	{
		if (node.Entry is { } entry)
			yield return entry.GroupPath;
		else
		{
			foreach (FormatTokenPickerNode child in node.Children)
				foreach (string leafPath in DescendantLeafGroupPaths(child))
					yield return leafPath;
		}
	}

	private static string LongestCommonGroupPath(IReadOnlyList<string> groupPaths)
	{
		List<string[]> segmentSequences = groupPaths
			.Select(static path => path.Split('\\', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
			.ToList();

		string[] first = segmentSequences[0];
		int commonLength = first.Length;
		for (int i = 1; i < segmentSequences.Count; i++)
		{
			string[] current = segmentSequences[i];
			int match = 0;
			while (match < commonLength && match < current.Length
				&& string.Equals(first[match], current[match], StringComparison.OrdinalIgnoreCase))
				match++;
			commonLength = match;
			if (commonLength is 0)
				break;
		}

		return string.Join('\\', first.Take(commonLength));
	}
}
