namespace Zenterel.App.Ui.ViewModels.RenameList;

/// <summary>
/// A node in a tree of selectable fields — either a grouping folder or a leaf identified by
/// its GroupId, described by its short display name. Every node's <see cref="Children"/>
/// presents the tree uniformly.
/// </summary>
public sealed record RenameListFieldGroupOption(
    string DisplayName,
    string? GroupId,
    IReadOnlyList<RenameListFieldGroupOption> Children)
{
    /// <summary>Builds a folder node — one with no GroupId of its own, only child nodes.</summary>
    public static RenameListFieldGroupOption Folder(string displayName, IReadOnlyList<RenameListFieldGroupOption> children)
        => new(displayName, GroupId: null, children);

    /// <summary>Builds a leaf node with the given GroupId and no children.</summary>
    public static RenameListFieldGroupOption Leaf(string groupId, string displayName)
        => new(displayName, groupId, Array.Empty<RenameListFieldGroupOption>());

    /// <summary>Whether this node is a folder (no GroupId of its own, only child nodes).</summary>
    public bool IsFolder => string.IsNullOrEmpty(GroupId);

    /// <summary>Enumerates every leaf node in this node's tree, this node included only when it's itself a leaf.</summary>
    public IEnumerable<RenameListFieldGroupOption> EnumerateLeaves()
    {
        // A non-folder yields only itself, and any Children it carries are never visited.
        if (!IsFolder)
        {
            yield return this;
            yield break;
        }

        foreach (var child in Children)
            foreach (var leaf in child.EnumerateLeaves())
                yield return leaf;
    }

    /// <summary>
    /// Ordered path from one of <paramref name="roots"/> down to and including the node that is
    /// <paramref name="leaf"/> or a leaf whose <see cref="GroupId"/> matches <paramref name="leaf"/>'s —
    /// i.e. the folders to expand so that leaf becomes visible in the tree, followed by the leaf.
    /// An empty list when the leaf can't be found under any of <paramref name="roots"/>.
    /// </summary>
    public static IReadOnlyList<RenameListFieldGroupOption> PathTo(IReadOnlyList<RenameListFieldGroupOption> roots, RenameListFieldGroupOption leaf)
    {
        ArgumentNullException.ThrowIfNull(roots);
        ArgumentNullException.ThrowIfNull(leaf);
        var path = new List<RenameListFieldGroupOption>();
        // The search is depth-first in list order, so the first leaf with a matching GroupId wins
        // over later duplicates.
        return _TryPathTo(roots, leaf, path) ? path : [];
    }

    private static bool _TryPathTo(IReadOnlyList<RenameListFieldGroupOption> nodes, RenameListFieldGroupOption leaf, List<RenameListFieldGroupOption> path)
    {
        foreach (var node in nodes)
        {
            // The node is pushed before testing so a match returns the full path; on a miss it is
            // popped below, so the path only ever holds the current ancestors.
            path.Add(node);
            // Matching by GroupId as well as by reference lets a different instance with the same
            // id be found; folders match only by reference.
            if (ReferenceEquals(node, leaf) || (!node.IsFolder && node.GroupId == leaf.GroupId))
                return true;
            if (node.IsFolder && _TryPathTo(node.Children, leaf, path))
                return true;
            path.RemoveAt(path.Count - 1);
        }
        return false;
    }
}
