using System.Text.RegularExpressions;
using Zenterel.Engine.Conflicts;
using Zenterel.Engine.Errors;
using Zenterel.Engine.Preview;
using Zenterel.Models.Config;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;
using Zenterel.Utils;

namespace Zenterel.Engine.RenameList;

/// <summary>
/// The Rename List: the items added from disk, their preview under a filter chain, GO (the renames on disk) and the undo
/// of the last GO. Code in other <c>Zenterel.Engine.*</c> namespaces names it <c>RenameList.RenameList</c>.
/// </summary>
public sealed class RenameList
{
    private readonly List<RenameItem> _items = [];
    private readonly HashSet<string> _includedKeys = new(StringComparer.Ordinal);

    /// <summary>Each item's path before the last GO, for <see cref="UndoLastCommit"/>.</summary>
    private Dictionary<RenameItem, string>? _pathsBeforeLastCommit;

    public IReadOnlyList<RenameItem> Items => _items;

    /// <summary>What the last GO did (null before any GO and after its undo).</summary>
    public RenameRun? LastRun { get; private set; }

    public IReadOnlyList<RenameConflict> Conflicts { get; private set; } = [];

    /// <summary>The key under which a path is kept once: full, without a trailing separator, upper case where the file system ignores case.</summary>
    public static string NormalizePathKey(string path)
    {
        string full = Path.TrimEndingDirectorySeparator(Path.GetFullPath(path));
        return PathComparers.IgnoresCase ? full.ToUpperInvariant() : full;
    }

    /// <summary>
    /// Adds files as they are and folders by <paramref name="options"/>; a last path segment with * or ? adds that
    /// folder's matching files. Paths already in the list are skipped; cancelling keeps what was added so far.
    /// </summary>
    public RenameListAddResult Add(IEnumerable<string> paths, RenameListAddOptions options, IProgress<int>? progress = null, CancellationToken cancellationToken = default)
    {
        var added = new List<RenameItem>();
        var missing = new List<string>();
        int duplicates = 0;
        bool cancelled = false;
        Regex? exclude = _MaskRegex(options.ExcludeMasks ?? []);

        void AddEntry(string path)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (!_includedKeys.Add(NormalizePathKey(path)))
            {
                duplicates++;
                return;
            }

            RenameItem item = RenameItemSnapshotBuilder.CreateItem(path);
            _items.Add(item);
            added.Add(item);
            progress?.Report(added.Count);
        }

        bool Skipped(string path, FileAttributes attributes) =>
            !options.IncludeHidden && ((attributes & FileAttributes.Hidden) != 0 || Path.GetFileName(path).StartsWith('.'))
            || exclude?.IsMatch(Path.GetFileName(path)) == true;

        void Walk(string folder, Regex? include)
        {
            foreach (string entry in Directory.EnumerateFileSystemEntries(folder).Order(StringComparer.OrdinalIgnoreCase))
            {
                FileAttributes attributes = File.GetAttributes(entry);
                if (Skipped(entry, attributes))
                {
                    continue;
                }

                if (FilesystemAttributes.IsDirectory(attributes))
                {
                    if (options.IncludeSubfolders)
                    {
                        if (options.AddMode.IncludesFolders())
                        {
                            AddEntry(entry);
                        }

                        Walk(entry, include);
                    }
                }
                else if (options.AddMode.IncludesFiles() && include?.IsMatch(Path.GetFileName(entry)) != false)
                {
                    AddEntry(entry);
                }
            }
        }

        try
        {
            foreach (string raw in paths)
            {
                string path = Path.GetFullPath(raw);
                string lastSegment = Path.GetFileName(path);
                if (File.Exists(path))
                {
                    AddEntry(path);
                }
                else if (Directory.Exists(path))
                {
                    if (options.AddMode.IncludesFolders())
                    {
                        AddEntry(path);
                    }

                    Walk(path, null);
                }
                else if (lastSegment.AsSpan().IndexOfAny('*', '?') >= 0 && Directory.Exists(Path.GetDirectoryName(path)))
                {
                    Walk(Path.GetDirectoryName(path)!, _MaskRegex([lastSegment]));
                }
                else
                {
                    missing.Add(raw);
                }
            }
        }
        catch (OperationCanceledException)
        {
            cancelled = true;
        }

        Renumber();
        return new RenameListAddResult(added, duplicates, missing, cancelled);
    }

    public void Remove(IEnumerable<RenameItem> items)
    {
        foreach (RenameItem item in items.ToList())
        {
            if (_items.Remove(item))
            {
                _includedKeys.Remove(NormalizePathKey(item.Original.FullPath));
            }
        }

        Renumber();
    }

    public void Clear()
    {
        _items.Clear();
        _includedKeys.Clear();
        LastRun = null;
        _pathsBeforeLastCommit = null;
    }

    /// <summary>Sorts by the keys (ties keep the present order) and renumbers.</summary>
    public void SortBy(IReadOnlyList<RenameListSortKey> keys)
    {
        RenameItem[] sorted = [.. _items];
        Array.Sort(sorted, (left, right) => RenameListComparer.CompareItems(left, right, keys));
        _items.Clear();
        _items.AddRange(sorted);
        Renumber();
    }

    /// <summary>Reads every item's original again from disk (missing items are flagged, not removed).</summary>
    public void RefreshOriginals()
    {
        var cache = new OnDiskCasingCache();
        foreach (RenameItem item in _items)
        {
            RenameListOriginalsRefresher.RefreshItemOriginal(item, cache, _includedKeys);
        }
    }

    /// <summary>Sets each item's list index, index in its folder and the totals (on Original and Preview).</summary>
    public void Renumber()
    {
        var folderCounts = _items.GroupBy(i => i.Original.DirectoryPath, PathComparers.Os).ToDictionary(g => g.Key, g => g.Count(), PathComparers.Os);
        var folderNext = new Dictionary<string, int>(PathComparers.Os);
        for (int index = 0; index < _items.Count; index++)
        {
            RenameItem item = _items[index];
            string folder = item.Original.DirectoryPath;
            int inFolder = folderNext.GetValueOrDefault(folder);
            folderNext[folder] = inFolder + 1;
            foreach (FileMeta meta in new[] { item.Original, item.Preview })
            {
                meta.RenameListIndex = index;
                meta.InFolderIndex = inFolder;
                meta.RenameListTotalCount = _items.Count;
                meta.RenameListFolderSiblingCount = folderCounts[folder];
            }
        }
    }

    /// <summary>
    /// Applies the chain to every item (per-item errors stay on the item), marks changed items Ready and unchanged
    /// NoChange, marks conflicts as preview errors, then moves the children of renamed folders under their new paths.
    /// </summary>
    public void Preview(FilterChain chain)
    {
        foreach (RenameItem item in _items)
        {
            item.ClearCommitError();
            if (item.Status is RenameStatus.Success or RenameStatus.NoChange or RenameStatus.Ready or RenameStatus.Error or RenameStatus.NoChangeError)
            {
                item.Status = RenameStatus.Init;
            }
        }

        chain.ApplyTo(_items);
        foreach (RenameItem item in _items.Where(i => i.PreviewError is null))
        {
            item.Status = item.HasPreviewChanges() ? RenameStatus.Ready : RenameStatus.NoChange;
        }

        Conflicts = RenameConflictDetector.Find(_items);
        foreach (RenameConflict conflict in Conflicts)
        {
            conflict.Item.SetPreviewError(conflict.Message, new IOException(conflict.Message));
        }

        _localTargets = _items.Where(i => i.Status == RenameStatus.Ready).ToDictionary(i => i, i => i.Preview.FullPath);
        RenamePreviewFolderRebaser.RebaseDescendants(_items);
    }

    /// <summary>Each Ready item's target before folder rebasing: the path it moves to while its parent still has the old name.</summary>
    private Dictionary<RenameItem, string> _localTargets = [];

    /// <summary>
    /// GO: renames the Ready items on disk (children before their folders), sets timestamps and attributes, each item
    /// whole or not at all; reports every item; writes the run to <paramref name="log"/> when one is given.
    /// </summary>
    public RenameCommitResult Commit(RenameCommitOptions options, RenameLog? log = null, IProgress<int>? progress = null, CancellationToken cancellationToken = default)
    {
        var results = new Dictionary<RenameItem, RenameResultItem>();
        var entries = new List<RenameRunEntry>();
        var pathsBefore = _items.ToDictionary(i => i, i => i.Original.FullPath);
        bool stopped = false;
        int done = 0;
        IEnumerable<RenameItem> ready = _items
            .Where(i => i.Status == RenameStatus.Ready && _localTargets.ContainsKey(i))
            .OrderByDescending(i => i.Original.FullPath.Count(c => c == Path.DirectorySeparatorChar))
            .ThenBy(i => i.Original.RenameListIndex);

        foreach (RenameItem item in ready)
        {
            string newPath = item.Preview.FullPath;
            if (stopped || cancellationToken.IsCancellationRequested)
            {
                results[item] = new(item.Original.FullPath, newPath, RenameStatus.NoChangeError, RenameErrors.NotAttempted);
                continue;
            }

            if (options.Confirm?.Invoke(item) == false)
            {
                results[item] = new(item.Original.FullPath, newPath, RenameStatus.NoChange, RenameErrors.Declined);
                continue;
            }

            RenameRunEntry entry = _EntryFor(item, _localTargets[item]);
            try
            {
                if (!options.DryRun)
                {
                    RenameRunEntryApplier.Apply(entry, RenameItemTagWriter.HasTagChanges(item) ? path => RenameItemTagWriter.Write(item, path) : null);
                    entries.Add(entry);
                }

                results[item] = new(item.Original.FullPath, newPath, RenameStatus.Success);
            }
            catch (Exception ex) when (RenameErrors.IsFileSystemError(ex))
            {
                item.CommitError = RenameErrors.ForCommit(ex, item.Original.FullPath);
                item.Status = RenameStatus.CommitError;
                results[item] = new(item.Original.FullPath, newPath, RenameStatus.Error, item.CommitError.DisplayMessage);
                stopped = !options.ContinueOnError;
            }

            progress?.Report(++done);
        }

        var ordered = _items.Select(item => results.TryGetValue(item, out RenameResultItem? result) ? result : _ResultWithoutCommit(item)).ToList();
        if (options.DryRun)
        {
            return new RenameCommitResult(ordered, null, null);
        }

        var run = new RenameRun(DateTime.Now, options.PresetName, entries);
        _AfterCommit(run, results);
        LastRun = run;
        _pathsBeforeLastCommit = pathsBefore;
        string? logId = entries.Count > 0 ? log?.Write(run) : null;
        return new RenameCommitResult(ordered, run, logId);
    }

    /// <summary>Puts back what the last GO did and reads the items from their old paths.</summary>
    public IReadOnlyList<RenameResultItem> UndoLastCommit()
    {
        if (LastRun is null || _pathsBeforeLastCommit is null)
        {
            return [];
        }

        IReadOnlyList<RenameResultItem> results = LastRun.Inverse().Execute();
        foreach ((RenameItem item, string path) in _pathsBeforeLastCommit)
        {
            if (_items.Contains(item) && (File.Exists(path) || Directory.Exists(path)))
            {
                _ReplaceOriginal(item, path);
            }
        }

        LastRun = null;
        _pathsBeforeLastCommit = null;
        return results;
    }

    private static RenameResultItem _ResultWithoutCommit(RenameItem item) => item.Status switch
    {
        RenameStatus.PreviewError => new(item.Original.FullPath, item.Preview.FullPath, RenameStatus.NoChangeError, item.PreviewError?.DisplayMessage),
        _ => new(item.Original.FullPath, item.Original.FullPath, RenameStatus.NoChange),
    };

    private static RenameRunEntry _EntryFor(RenameItem item, string localTarget)
    {
        FileMeta before = item.Original;
        FileMeta after = item.Preview;
        var changes = new List<RenamePropertyChange>();
        void Date(string name, DateTime old, DateTime now)
        {
            if (old != now)
            {
                changes.Add(new(name, RenameRunEntryApplier.FormatDate(old), RenameRunEntryApplier.FormatDate(now)));
            }
        }

        Date(RenameRunEntryApplier.CreationTime, before.CreationTime, after.CreationTime);
        Date(RenameRunEntryApplier.LastWriteTime, before.LastWriteTime, after.LastWriteTime);
        Date(RenameRunEntryApplier.LastAccessTime, before.LastAccessTime, after.LastAccessTime);
        if (before.Attributes != after.Attributes)
        {
            changes.Add(new(RenameRunEntryApplier.Attributes, before.Attributes.ToString(), after.Attributes.ToString()));
        }

        return new RenameRunEntry(before.FullPath, localTarget, before.IsDirectory, changes);
    }

    /// <summary>Moves every item's paths past the folders that were renamed and reads the renamed items from disk again.</summary>
    private void _AfterCommit(RenameRun run, Dictionary<RenameItem, RenameResultItem> results)
    {
        // Entries run children first, so applying the folder moves deepest first maps an old path to its final one.
        var folderMoves = run.Entries.Where(e => e.IsDirectory && e.OldPath != e.NewPath).ToList();
        string Map(string path)
        {
            foreach (RenameRunEntry move in folderMoves)
            {
                path = PathRelations.Rebase(path, move.OldPath, move.NewPath);
            }

            return path;
        }

        var localTargets = _localTargets;
        _includedKeys.Clear();
        foreach (RenameItem item in _items)
        {
            bool succeeded = results.TryGetValue(item, out RenameResultItem? result) && result.Status == RenameStatus.Success;
            string path = Map(succeeded ? localTargets[item] : item.Original.FullPath);
            if (succeeded)
            {
                _ReplaceOriginal(item, path);
                item.Status = RenameStatus.Success;
            }
            else
            {
                item.Original.FullPath = path;
            }

            _includedKeys.Add(NormalizePathKey(item.Original.FullPath));
        }

        _localTargets = [];
    }

    private void _ReplaceOriginal(RenameItem item, string path)
    {
        FileMeta fresh = RenameItemSnapshotBuilder.CreateOriginalSnapshot(path, File.GetAttributes(path));
        FileMeta prior = item.Original;
        fresh.RenameListIndex = prior.RenameListIndex;
        fresh.InFolderIndex = prior.InFolderIndex;
        fresh.RenameListTotalCount = prior.RenameListTotalCount;
        fresh.RenameListFolderSiblingCount = prior.RenameListFolderSiblingCount;
        _includedKeys.Remove(NormalizePathKey(prior.FullPath));
        _includedKeys.Add(NormalizePathKey(path));
        item.Original = fresh;
        item.ClearMetadataCaches();
        item.ResetState();
    }

    private static Regex? _MaskRegex(IEnumerable<string> masks) => WildcardMask.ToRegex(masks);

}
