/*
 * Rebuilds an item's original snapshot from the file or folder now on disk, or flags the item
 * missing when the path no longer exists. If the on-disk casing gives a different normalized key,
 * the shared set of included paths swaps the old key for the resolved one. List slot positions and
 * counts are copied from the prior snapshot, so a refresh does not renumber the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zenterel.Models;
using Zenterel.Models.Rename;

namespace Zenterel.Engine.RenameList;

/// <summary>
/// Refreshes original snapshots from disk for an already-loaded rename plan.
/// Preserves list slot fields and folder counts from the existing snapshot.
/// </summary>
internal static class RenameListOriginalsRefresher
{
	public static void RefreshItemOriginal(
		RenameItem item,
		OnDiskCasingCache casingCache,
		HashSet<string> includedResolvedPaths)
	{
		var previousPath = item.Original.FullPath;
		// Caches are cleared before the existence check, so a missing item also drops its stale
		// metadata.
		item.ClearMetadataCaches();

		var resolvedPath = _ResolveExistingPath(previousPath, casingCache);
		if (resolvedPath is null)
		{
			item.SetMissingFromDisk(true);
			return;
		}

		item.SetMissingFromDisk(false);

		var previousKey = RenameList.NormalizePathKey(previousPath);
		var resolvedKey = RenameList.NormalizePathKey(resolvedPath);
		if (!string.Equals(previousKey, resolvedKey, StringComparison.Ordinal))
		{
			includedResolvedPaths.Remove(previousKey);
			includedResolvedPaths.Add(resolvedKey);
		}

		var fresh = RenameItemSnapshotBuilder.CreateOriginalSnapshot(
			resolvedPath,
			File.GetAttributes(resolvedPath));
		var prior = item.Original;
		fresh.RenameListIndex = prior.RenameListIndex;
		fresh.InFolderIndex = prior.InFolderIndex;
		fresh.RenameListTotalCount = prior.RenameListTotalCount;
		fresh.RenameListFolderSiblingCount = prior.RenameListFolderSiblingCount;
		item.Original = fresh;
	}

	private static string? _ResolveExistingPath(string path, OnDiskCasingCache casingCache)
	{
		if (File.Exists(path) || Directory.Exists(path))
		{
			return casingCache.Resolve(path);
		}

		return null;
	}
}
