namespace Zenterel.Filters;

/// <summary>
/// Nests a flat item list into a hierarchical tree driven by a backslash-separated
/// group path. Each distinct path segment becomes a folder node; leaf items sit at
/// their folder position. Folders and leaves of one level are sorted together,
/// case-insensitively. Generic so list and tree-view consumers can share one
/// implementation.
/// </summary>
public static class GroupPathTree
{
    /// <summary>
    /// Builds and returns the root nodes for tree construction.
    /// </summary>
    public static IReadOnlyList<TNode> Nest<TItem, TNode>(
        IEnumerable<TItem> items,
        Func<TItem, string> groupPath,
        Func<string, IReadOnlyList<TNode>, TNode> createFolder,
        Func<TItem, TNode> createLeaf,
        Func<TItem, string> leafSortKey,
        bool lastSegmentIsLeaf = false)
    {
        System.ArgumentNullException.ThrowIfNull(items);
        System.ArgumentNullException.ThrowIfNull(groupPath);
        System.ArgumentNullException.ThrowIfNull(createFolder);
        System.ArgumentNullException.ThrowIfNull(createLeaf);
        System.ArgumentNullException.ThrowIfNull(leafSortKey);

        var root = new FolderBuilder<TItem>(string.Empty);

        foreach (TItem item in items)
        {
            string path = groupPath(item);
            // Empty and whitespace-only segments are dropped, so "Music\ \Rock " yields "Music"
            // and "Rock".
            string[] segments = _Split(path);

            // A path made only of separators or whitespace has no segments and is rejected. A null
            // path throws in _Split instead.
            if (segments.Length == 0)
                throw new System.ArgumentException(
                    $"GroupPath '{path}' has no segments.", nameof(items));

            FolderBuilder<TItem> cursor = root;
            // With lastSegmentIsLeaf, the final segment names the item rather than a folder.
            // "A\B\x" puts the item in folder B, and a one-segment path puts it at the root.
            int folderSegmentCount = lastSegmentIsLeaf
                ? segments.Length - 1
                : segments.Length;
            for (int i = 0; i < folderSegmentCount; i++)
                cursor = cursor.Child(segments[i]);

            // Items are never merged, so two items with the same path both appear as leaves.
            cursor.Items.Add(item);
        }

        // The root builder has an empty title and is never emitted itself. Its child folders and
        // items become the returned top level.
        return root.ToNodes(createFolder, createLeaf, leafSortKey);
    }

    /// <summary>Splits on <c>'\'</c>, trims entries, and drops empty segments.</summary>
    private static string[] _Split(string groupPath)
    {
        ArgumentNullException.ThrowIfNull(groupPath);

        return groupPath.Split(
            '\\',
            System.StringSplitOptions.RemoveEmptyEntries
                | System.StringSplitOptions.TrimEntries);
    }

    /// <summary>
    /// Per-folder accumulator for <see cref="Nest{TItem,TNode}"/>; case-insensitive
    /// child lookup keeps `Foo` and `foo` in the same folder.
    /// </summary>
    private sealed class FolderBuilder<TItem>
    {
        /// <summary>
        /// Child lookup ignores case. The first spelling seen becomes the folder title, so "Foo"
        /// then "foo" gives one folder titled "Foo".
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, FolderBuilder<TItem>> _nameToChild;

        public FolderBuilder(string title)
        {
            _nameToChild = new System.Collections.Generic.Dictionary<
                string, FolderBuilder<TItem>>(
                    System.StringComparer.OrdinalIgnoreCase);

            Title = title;
            Items = [];
        }

        public string Title { get; }

        public System.Collections.Generic.List<TItem> Items { get; }

        public FolderBuilder<TItem> Child(string segment)
        {
            if (_nameToChild.TryGetValue(segment, out FolderBuilder<TItem>? existing))
                return existing;

            var created = new FolderBuilder<TItem>(segment);
            _nameToChild[segment] = created;
            return created;
        }

        public System.Collections.Generic.List<TNode> ToNodes<TNode>(
            Func<string, IReadOnlyList<TNode>, TNode> createFolder,
            Func<TItem, TNode> createLeaf,
            Func<TItem, string> leafSortKey)
        {
            // Each folder's children are built recursively before its own node is created.
            var folders = _nameToChild.Values
                .Select(child => (
                    SortKey: child.Title,
                    Node: createFolder(child.Title, child.ToNodes(
                        createFolder, createLeaf, leafSortKey))));

            var leaves = Items
                .Select(item => (
                    SortKey: leafSortKey(item),
                    Node: createLeaf(item)));

            // OrderBy is stable. When a folder and a leaf have equal sort keys, the folder stays
            // first, and equal-keyed leaves keep input order.
            var combined = folders.Concat(leaves)
                .OrderBy(static entry => entry.SortKey,
                    System.StringComparer.OrdinalIgnoreCase);

            // Enumerated once here, so createFolder and createLeaf run exactly once per node.
            return [.. combined.Select(static entry => entry.Node)];
        }
    }
}
