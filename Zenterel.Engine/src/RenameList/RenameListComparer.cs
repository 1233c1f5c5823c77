/*
 * Orders two rename items by sort keys in sequence: the first sortable key with a nonzero result
 * decides, and a descending key flips that result's sign.
 */
using System.Collections.Generic;
using Zenterel.Models.Rename;
using Zenterel.Models.RenameList;

namespace Zenterel.Engine.RenameList;

/// <summary>
/// Shared comparison used by <see cref="RenameList"/> SortBy/AddSortBy and renumbering after row moves.
/// </summary>
internal static class RenameListComparer
{

	public static int CompareItems(
		RenameItem left,
		RenameItem right,
		IReadOnlyList<RenameListSortKey> keys)
	{
		foreach (var key in keys)
		{
			if (!RenameListFieldCatalog.IsSortableKey(key.FieldKey))
			{
				continue;
			}

			var compare = RenameListFieldCatalog.CompareForSort(left, key.FieldKey, right);
			if (key.Descending)
			{
				compare = -compare;
			}

			if (compare != 0)
			{
				return compare;
			}
		}

		// When all keys tie or none is sortable, the original rename list index breaks the tie, so
		// equal items keep their list order.
		return left.Original.RenameListIndex.CompareTo(right.Original.RenameListIndex);
	}
}
