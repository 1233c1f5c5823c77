/*
 * Models a tree of filter target groups, where a node with children acts as a folder and a leaf
 * holds targets under a backslash-separated group path. PathTo runs a depth-first search from the
 * roots, keeping one shared list that grows on descent and shrinks on backtrack.
 */
namespace Zenterel.Filters;

public sealed record FilterTargetGroupOption(
    string GroupPath, IReadOnlyList<FilterTargetOption> Targets,
    IReadOnlyList<FilterTargetGroupOption> Children)
{
    public FilterTargetGroupOption(string groupPath, IReadOnlyList<FilterTargetOption> targets)
        : this(groupPath, targets, Array.Empty<FilterTargetGroupOption>())
    {
    }

    public string Label => LastSegment(GroupPath);

    /// <summary>
    /// A node made by Folder with an empty child list counts as a leaf here.
    /// </summary>
    public bool IsFolder => Children.Count > 0;

    public static FilterTargetGroupOption Folder(
        string displayName, IReadOnlyList<FilterTargetGroupOption> children)
    {
        return new(displayName, Array.Empty<FilterTargetOption>(), children);
    }

    public static IReadOnlyList<FilterTargetGroupOption> PathTo(
        IReadOnlyList<FilterTargetGroupOption> roots, FilterTargetGroupOption node)
    {
        ArgumentNullException.ThrowIfNull(roots);
        ArgumentNullException.ThrowIfNull(node);

        List<FilterTargetGroupOption> path = [];
        // An unmatched node yields an empty list, not an exception.
        return TryPathTo(roots, node, path) ? path : new List<FilterTargetGroupOption>();
    }

    private static bool TryPathTo(
        IReadOnlyList<FilterTargetGroupOption> nodes,
        FilterTargetGroupOption target,
        List<FilterTargetGroupOption> path)
    {
        foreach (FilterTargetGroupOption candidate in nodes)
        {
            path.Add(candidate);

            // Leaves also match by equal GroupPath, so a separately built leaf is found; folders
            // match only by reference.
            bool matches = ReferenceEquals(candidate, target) ||
                !candidate.IsFolder && candidate.GroupPath == target.GroupPath;
            if (matches)
            {
                return true;
            }

            if (candidate.IsFolder && TryPathTo(candidate.Children, target, path))
            {
                return true;
            }

            // Backtracking pops the candidate, leaving only the current root-to-node chain.
            path.RemoveAt(path.Count - 1);
        }

        return false;
    }

    private static string LastSegment(string groupPath)
    {
        ArgumentNullException.ThrowIfNull(groupPath);

        string[] segments = groupPath.Split(
            '\\',
            StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        // Example: "A\ B\" gives "B"; an all-separator path returns unchanged.
        return segments.Length == 0 ? groupPath : segments[^1];
    }
}
