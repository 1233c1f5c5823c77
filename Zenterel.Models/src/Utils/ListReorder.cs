namespace Zenterel.Utils;

/// <summary>Moves a selection of list items one step up or down, or a set of indices to a drop position.</summary>
public static class ListReorder
{
    /// <summary>True when every run of selected items can step by <paramref name="offset"/> (-1 or 1) without leaving the list.</summary>
    public static bool CanMoveSelectedTowardNeighbor<T>(List<T> items, HashSet<T> selected, int offset)
    {
        if (offset is not (1 or -1) || selected.Count == 0)
        {
            return false;
        }

        List<int> indices = [.. Enumerable.Range(0, items.Count).Where(i => selected.Contains(items[i]))];
        return indices.Count > 0 && (offset < 0 ? indices[0] > 0 : indices[^1] < items.Count - 1);
    }

    /// <summary>Moves the selected items one step toward the neighbour on the <paramref name="offset"/> side; the unselected neighbour jumps over the block.</summary>
    public static bool TryMoveSelectedTowardNeighbor<T>(List<T> items, HashSet<T> selected, int offset)
    {
        if (!CanMoveSelectedTowardNeighbor(items, selected, offset))
        {
            return false;
        }

        // Walking from the side we move toward, each selected item swaps with the item before it in that direction.
        IEnumerable<int> order = offset < 0 ? Enumerable.Range(0, items.Count) : Enumerable.Range(0, items.Count).Reverse();
        foreach (int index in order)
        {
            int target = index + offset;
            if (selected.Contains(items[index]) && target >= 0 && target < items.Count && !selected.Contains(items[target]))
            {
                (items[index], items[target]) = (items[target], items[index]);
            }
        }

        return true;
    }

    /// <summary>
    /// Moves the items at <paramref name="sourceIndices"/> (kept in list order) so that they land before the item that
    /// was at <paramref name="targetIndex"/> (or at the end); returns their new indices.
    /// </summary>
    public static bool TryMoveIndicesTo<T>(List<T> items, IReadOnlyList<int> sourceIndices, int targetIndex, out IReadOnlyList<int> newIndices)
    {
        newIndices = [];
        List<int> sources = [.. sourceIndices.Where(i => i >= 0 && i < items.Count).Distinct().Order()];
        if (sources.Count == 0)
        {
            return false;
        }

        targetIndex = Math.Clamp(targetIndex, 0, items.Count);
        int insertAt = targetIndex - sources.Count(i => i < targetIndex);
        List<T> moving = [.. sources.Select(i => items[i])];
        foreach (int index in Enumerable.Reverse(sources))
        {
            items.RemoveAt(index);
        }

        items.InsertRange(insertAt, moving);
        newIndices = [.. Enumerable.Range(insertAt, moving.Count)];
        return !sources.SequenceEqual(newIndices);
    }
}
