using Zenterel.Models.Rename;
using Zenterel.Utils;

namespace Zenterel.Engine.Conflicts;

public enum RenameConflictKind
{
    /// <summary>The new name is empty or has characters the file system does not allow.</summary>
    InvalidName,

    /// <summary>Two items of the list would get one path.</summary>
    DuplicateTarget,

    /// <summary>Something else already has the new path on disk.</summary>
    TargetExists,
}

public sealed record RenameConflict(RenameItem Item, RenameConflictKind Kind, string Message);

/// <summary>
/// Finds the Ready items of a preview that GO cannot rename. Targets are compared as the file system compares them;
/// an item that keeps its path occupies it.
/// </summary>
public static class RenameConflictDetector
{
    public static IReadOnlyList<RenameConflict> Find(IReadOnlyList<RenameItem> items)
    {
        var conflicts = new List<RenameConflict>();
        var targetCounts = items
            .Where(i => i.Status != RenameStatus.PreviewError)
            .GroupBy(i => i.Status == RenameStatus.Ready ? i.Preview.FullPath : i.Original.FullPath, PathComparers.Os)
            .ToDictionary(g => g.Key, g => g.Count(), PathComparers.Os);

        foreach (RenameItem item in items.Where(i => i.Status == RenameStatus.Ready && !i.IsPreviewPathUnchanged()))
        {
            string target = item.Preview.FullPath;
            string name = item.Preview.Name;
            if (string.IsNullOrWhiteSpace(name) || name is "." or ".." || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0
                || OperatingSystem.IsWindows() && (name.EndsWith('.') || name.EndsWith(' ')))
            {
                conflicts.Add(new(item, RenameConflictKind.InvalidName, $"The new name \"{name}\" is not allowed"));
            }
            else if (targetCounts[target] > 1)
            {
                conflicts.Add(new(item, RenameConflictKind.DuplicateTarget, $"Another item also gets the name \"{name}\""));
            }
            else if ((File.Exists(target) || Directory.Exists(target)) && !PathRelations.IsSamePath(target, item.Original.FullPath))
            {
                conflicts.Add(new(item, RenameConflictKind.TargetExists, $"\"{name}\" already exists"));
            }
        }

        return conflicts;
    }
}
