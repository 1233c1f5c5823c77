/*
 * Holds the rename list's rows, the one selected row (null when none) and whether the legend is
 * shown; the generated properties notify bindings when they are set.
 */
using System.Collections.ObjectModel;
using Avalonia.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Zenterel.App.Ui.ViewModels.About;
using Zenterel.Engine.Config;
using Zenterel.Engine.Conflicts;
using Zenterel.Engine.Errors;
using Zenterel.Engine.License;
using Zenterel.Engine.RenameList;
using Zenterel.Filters;
using Zenterel.Metadata.GeoNames;
using Zenterel.Models.Config;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;
using Zenterel.Models.RenameList;
using Zenterel.Utils;
using EngineRenameList = Zenterel.Engine.RenameList.RenameList;

namespace Zenterel.App.Ui.ViewModels.RenameList;

public sealed partial class RenameListViewModel : ObservableObject
{
    /// <summary>The fixed columns (not in RenameListFieldCatalog): original name, new name and folder.</summary>
    public static readonly RenameListFieldKey OriginalNameKey = RenameListFieldKey.Original("File", "Name");
    public static readonly RenameListFieldKey NewNameKey = RenameListFieldKey.Preview("File", "Name");
    public static readonly RenameListFieldKey FolderKey = RenameListFieldKey.Original("File", "Folder");

    public static IReadOnlyList<RenameListLegendEntry> Legend { get; } =
    [
        new(RenameListRowState.Unchanged, "Unchanged", "The filters leave this item as it is."),
        new(RenameListRowState.Changed, "Will change", "GO renames this item (or writes its changes)."),
        new(RenameListRowState.Success, "Renamed", "The last GO renamed this item."),
        new(RenameListRowState.Conflict, "Conflict", "The new name is taken or given twice; GO skips this item."),
        new(RenameListRowState.Error, "Error", "A filter or the last GO failed on this item."),
    ];

    private readonly GeoNamesClient _geoNames;
    private readonly List<RenameListSortKey> _sortKeys = [];
    private readonly Dictionary<RenameItem, Dictionary<RenameListFieldKey, string>> _overrides = [];
    private readonly Dictionary<RenameItem, RenameRunEntry> _undoTargets = [];
    private FilterChain _chain = FilterChain.Empty;
    private RenameLog? _log;

    public RenameListViewModel(GeoNamesClient geoNamesClient)
    {
        _geoNames = geoNamesClient;
        GoCommand = new AsyncRelayCommand(GoAsync, () => !IsBusy && ChangeCount > 0);
        UndoLastCommitCommand = new RelayCommand(UndoLastCommit, () => !IsBusy && List.LastRun is not null);
        RemoveSelectedCommand = new RelayCommand(RemoveSelected, () => !IsBusy && Items.Count > 0);
        ClearCommand = new RelayCommand(Clear, () => !IsBusy && Items.Count > 0);
        RefreshOriginalsCommand = new RelayCommand(RefreshOriginals, () => !IsBusy && Items.Count > 0);
        ToggleLegendCommand = new RelayCommand(() => IsLegendVisible = !IsLegendVisible);
    }

    /// <summary>The engine's list the rows show.</summary>
    public EngineRenameList List { get; } = new();

    public ObservableCollection<RenameListRowViewModel> Items { get; } = new();

    [ObservableProperty]
    private RenameListRowViewModel? _selectedItem;

    /// <summary>The rows selected in the grid (the view sets it); Remove uses it, else <see cref="SelectedItem"/>.</summary>
    public IReadOnlyList<RenameListRowViewModel> SelectedItems { get; set; } = [];

    [ObservableProperty]
    private bool _isLegendVisible;

    [ObservableProperty]
    private bool _isBusy;

    /// <summary>Status bar counts: all rows, rows GO would change, rows with a preview error (conflicts included).</summary>
    [ObservableProperty]
    private int _itemCount;

    [ObservableProperty]
    private int _changeCount;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasPreviewErrors))]
    private int _previewErrorCount;

    public bool HasPreviewErrors => PreviewErrorCount > 0;

    /// <summary>What the last add, GO or undo did, for the status bar.</summary>
    [ObservableProperty]
    private string _statusText = "";

    /// <summary>The metadata columns shown after the fixed name columns (changed by the column chooser).</summary>
    [ObservableProperty]
    private IReadOnlyList<RenameListVisibleColumn> _visibleColumns = [];

    /// <summary>The sort order's state per column, for the header glyphs.</summary>
    [ObservableProperty]
    private RenameListColumnSortStates _sortStates = RenameListColumnSortStates.Inactive;

    public IAsyncRelayCommand GoCommand { get; }
    public IRelayCommand UndoLastCommitCommand { get; }
    public IRelayCommand RemoveSelectedCommand { get; }
    public IRelayCommand ClearCommand { get; }
    public IRelayCommand RefreshOriginalsCommand { get; }
    public IRelayCommand ToggleLegendCommand { get; }

    /// <summary>The entitlement GO checks (the main window supplies the licence service's); Free by default.</summary>
    public Func<LicenseEntitlement> EntitlementProvider { get; set; } = () => LicenseEntitlement.Free;

    /// <summary>Shows the Free cap dialog (the Rename List view supplies it); without it GO just stops.</summary>
    public Func<Task<FreeGoCapChoice>>? ShowFreeGoCapAsync { get; set; }

    /// <summary>Opens the Unlock dialog when the cap dialog's Unlock choice is taken (the main window supplies it).</summary>
    public Func<Task>? ShowUnlockProAsync { get; set; }

    /// <summary>Shows RenameListProgressDialog for a running add or GO (the view supplies it); it closes on Finished.</summary>
    public Action<RenameListProgressViewModel>? ShowProgressDialog { get; set; }

    /// <summary>How paths are added; by default from the Options.</summary>
    public Func<RenameListAddOptions> AddOptionsProvider { get; set; } = RenameListAddOptions.FromConfig;

    /// <summary>The rename log GO writes to (default: the program's).</summary>
    public RenameLog Log
    {
        get => _log ??= RenameLog.OpenDefault();
        set => _log = value;
    }

    /// <summary>Name of the loaded preset, written into the rename log.</summary>
    public string? PresetName { get; set; }

    /// <summary>The last GO's result (null before any GO).</summary>
    public RenameCommitResult? LastCommitResult { get; private set; }

    /// <summary>Adds files and folders (folders by the Options' add mode) with a progress dialog, then previews them.</summary>
    public async Task AddPathsAsync(IReadOnlyList<string> paths)
    {
        ArgumentNullException.ThrowIfNull(paths);
        if (paths.Count == 0)
        {
            return;
        }

        var progress = new RenameListProgressViewModel("Adding to the Rename List", canKeep: true) { ProgressLine2 = "Adding files…" };
        RenameListAddOptions options = AddOptionsProvider();
        IsBusy = true;
        if (paths.Any(Directory.Exists))
        {
            ShowProgressDialog?.Invoke(progress);
        }

        RenameListAddResult result;
        try
        {
            var reporter = new Progress<int>(progress.Report);
            result = await Task.Run(() => List.Add(paths, options, reporter, progress.Token)).ConfigureAwait(true);
            if (result.Cancelled && !progress.KeepDone)
            {
                List.Remove(result.AddedItems);
            }
        }
        finally
        {
            progress.Finish();
            IsBusy = false;
        }

        int kept = result.Cancelled && !progress.KeepDone ? 0 : result.AddedItems.Count;
        StatusText = $"Added {kept} item(s)"
            + (result.Duplicates > 0 ? $", {result.Duplicates} already in the list" : "")
            + (result.Missing.Count > 0 ? $", {result.Missing.Count} not found" : "")
            + (result.Cancelled ? " (cancelled)" : "");
        ApplyChain(_chain);
    }

    /// <summary>Runs the chain over every row again (the filter chain pane calls this whenever the chain changes).</summary>
    public void ApplyChain(FilterChain chain)
    {
        ArgumentNullException.ThrowIfNull(chain);
        _chain = chain;
        foreach (RenameItem item in List.Items)
        {
            item.AttachedGeoNamesLookup = _geoNames;
        }

        FilterChain withOverrides = _overrides.Count == 0 && _undoTargets.Count == 0
            ? chain
            : new FilterChain([new FilterChainStep(true, new RenameListUndoFilter(_undoTargets)), .. chain.Steps,
                new FilterChainStep(true, new RenameListOverridesFilter(_overrides))]);
        List.Preview(withOverrides);
        _SyncRows();
    }

    /// <summary>Sorts by a column: alone (a second click reverses it) or, with <paramref name="addToSort"/>, as the next key.</summary>
    public void SortByColumn(RenameListFieldKey key, bool addToSort)
    {
        int at = _sortKeys.FindIndex(k => k.FieldKey == key);
        bool descending = at >= 0 && !_sortKeys[at].Descending;
        if (addToSort && at >= 0)
        {
            _sortKeys[at] = _sortKeys[at] with { Descending = descending };
        }
        else if (addToSort)
        {
            _sortKeys.Add(new RenameListSortKey(key));
        }
        else
        {
            _sortKeys.Clear();
            _sortKeys.Add(new RenameListSortKey(key, descending));
        }

        // The engine sorts by list index on ties, so giving each item its sorted position as index sorts the list.
        RenameItem[] ordered = [.. List.Items];
        var position = ordered.Select((item, index) => (item, index)).ToDictionary(p => p.item, p => p.index);
        Array.Sort(ordered, (left, right) =>
        {
            int compare = _Compare(left, right);
            return compare != 0 ? compare : position[left].CompareTo(position[right]);
        });
        for (int index = 0; index < ordered.Length; index++)
        {
            ordered[index].Original.RenameListIndex = index;
        }

        List.SortBy([]);
        SortStates = new RenameListColumnSortStates(_sortKeys
            .Select((k, index) => (k, index))
            .ToDictionary(p => p.k.FieldKey, p => new RenameListColumnSortState(p.index + 1, p.k.Descending)));
        ApplyChain(_chain);
    }

    /// <summary>A column chooser over the shown metadata columns; <see cref="ApplyColumns"/> takes its result.</summary>
    public RenameListColumnChooserViewModel CreateColumnChooser() => new(VisibleColumns);

    public void ApplyColumns(IReadOnlyList<RenameListVisibleColumn> columns) => VisibleColumns = [.. columns];

    /// <summary>
    /// An edit of a cell: editable Preview metadata cells keep the text as an override (written by GO), empty text
    /// removes it; other cells ignore edits.
    /// </summary>
    public void SetCellOverride(RenameListRowViewModel row, RenameListFieldKey key, string? text)
    {
        if (!key.IsPreview || !RenameListFieldCatalog.TryGetField(key, out RenameListField field) || !field.IsWriteSupported || field.WriteTarget is null)
        {
            return;
        }

        RenameItem item = row.RenameItem;
        if (!_overrides.TryGetValue(item, out var cells))
        {
            _overrides[item] = cells = [];
        }

        if (string.IsNullOrEmpty(text))
        {
            cells.Remove(key);
            item.SetOverride(key, null);
        }
        else
        {
            cells[key] = text;
            item.SetOverride(key, text);
        }

        if (cells.Count == 0)
        {
            _overrides.Remove(item);
        }

        ApplyChain(_chain);
    }

    /// <summary>GO: the licence check (Free cap dialog past it), then the renames with progress, results and the log.</summary>
    public async Task GoAsync()
    {
        int count = List.Items.Count(i => i.Status == RenameStatus.Ready);
        if (count == 0)
        {
            StatusText = "Nothing to rename.";
            return;
        }

        if (!await IsCommitAllowedAsync(count).ConfigureAwait(true))
        {
            return;
        }

        var progress = new RenameListProgressViewModel("Renaming", canKeep: false) { ProgressMaximum = count, ProgressLine2 = "Renaming files…" };
        IsBusy = true;
        ShowProgressDialog?.Invoke(progress);
        RenameCommitResult result;
        try
        {
            var reporter = new Progress<int>(progress.Report);
            RenameLog log = Log;
            string? presetName = PresetName;
            result = await Task.Run(() => List.Commit(new RenameCommitOptions(ContinueOnError: true, PresetName: presetName), log, reporter, progress.Token)).ConfigureAwait(true);
        }
        finally
        {
            progress.Finish();
            IsBusy = false;
        }

        LastCommitResult = result;
        foreach (RenameItem item in List.Items.Where(i => i.Status == RenameStatus.Success))
        {
            _overrides.Remove(item);
            _undoTargets.Remove(item);
            item.ClearAllOverrides();
        }

        _SyncRows();
        StatusText = $"GO: {result.Successes} renamed, {result.Errors} error(s)" + (result.LogId is null ? "." : " (in the rename log).");
    }

    /// <summary>GO's licence check for <paramref name="count"/> renames (also a rename script's): past the Free cap,
    /// the status text and the Free cap dialog, and false.</summary>
    public async Task<bool> IsCommitAllowedAsync(int count)
    {
        if (EntitlementProvider().IsCommitAllowed(dryRun: false, RenameCommitCapMode.Capped, count))
        {
            return true;
        }

        StatusText = $"A Free license renames up to 20 items in one GO; {count} were asked. Nothing was renamed.";
        FreeGoCapChoice choice = ShowFreeGoCapAsync is null ? FreeGoCapChoice.Dismiss : await ShowFreeGoCapAsync().ConfigureAwait(true);
        if (choice == FreeGoCapChoice.UnlockPro && ShowUnlockProAsync is not null)
        {
            await ShowUnlockProAsync().ConfigureAwait(true);
        }

        return false;
    }

    /// <summary>Puts back what the last GO did and previews again.</summary>
    public void UndoLastCommit()
    {
        IReadOnlyList<RenameResultItem> results = List.UndoLastCommit();
        int errors = results.Count(r => r.Status != RenameStatus.Success);
        StatusText = $"Undo: {results.Count - errors} put back, {errors} error(s).";
        ApplyChain(_chain);
    }

    public void RemoveSelected()
    {
        IReadOnlyList<RenameListRowViewModel> rows = SelectedItems.Count > 0 ? SelectedItems : SelectedItem is { } one ? [one] : [];
        foreach (RenameListRowViewModel row in rows)
        {
            _overrides.Remove(row.RenameItem);
            _undoTargets.Remove(row.RenameItem);
        }

        List.Remove(rows.Select(r => r.RenameItem));
        SelectedItems = [];
        ApplyChain(_chain);
    }

    public void Clear()
    {
        _overrides.Clear();
        _undoTargets.Clear();
        List.Clear();
        ApplyChain(_chain);
    }

    /// <summary>
    /// An undo session from the rename log: the list holds <paramref name="undo"/>'s items where they are now, each
    /// previewing the path and times it had before the logged run (the filter chain's steps run after that); GO puts them
    /// back.
    /// </summary>
    public void LoadUndoSession(RenameRun undo)
    {
        ArgumentNullException.ThrowIfNull(undo);
        Clear();

        // The undo moves folders before their contents, so its paths stand as they are once the earlier folder moves are
        // done; taking those moves back gives where each item is now and where it goes while its folder keeps its name.
        var entries = new List<RenameRunEntry>();
        for (int at = 0; at < undo.Entries.Count; at++)
        {
            string Now(string path)
            {
                for (int earlier = at - 1; earlier >= 0; earlier--)
                {
                    RenameRunEntry move = undo.Entries[earlier];
                    if (move.IsDirectory)
                    {
                        path = PathRelations.Rebase(path, move.NewPath, move.OldPath);
                    }
                }

                return path;
            }

            entries.Add(undo.Entries[at] with { OldPath = Now(undo.Entries[at].OldPath), NewPath = Now(undo.Entries[at].NewPath) });
        }

        RenameListAddResult result = List.Add([.. entries.Select(e => e.OldPath)], new RenameListAddOptions(RenameListAddMode.FilesOnly, IncludeHidden: true));
        foreach (RenameRunEntry entry in entries)
        {
            if (FindItemByFullPath(entry.OldPath) is { } item)
            {
                _undoTargets[item] = entry;
            }
        }

        ApplyChain(_chain);
        StatusText = $"Undo session: {_undoTargets.Count} item(s), press GO to put them back"
            + (result.Missing.Count > 0 ? $"; {result.Missing.Count} not found." : ".");
    }

    /// <summary>Reads every original again from disk (items gone from disk are flagged) and previews again.</summary>
    public void RefreshOriginals()
    {
        List.RefreshOriginals();
        ApplyChain(_chain);
    }

    /// <summary>Items for a filter editor's sample: the selected ones first, then the rest.</summary>
    public IReadOnlyList<RenameItem> GetSampleRenameItems()
    {
        List<RenameItem> selected = SelectedItems.Count > 0 ? [.. SelectedItems.Select(r => r.RenameItem)] : SelectedItem is { } one ? [one.RenameItem] : [];
        return [.. selected, .. List.Items.Except(selected)];
    }

    /// <summary>The item with this original path (a row dropped on a filter editor), or null.</summary>
    public RenameItem? FindItemByFullPath(string fullPath)
    {
        string key = EngineRenameList.NormalizePathKey(fullPath);
        return List.Items.FirstOrDefault(i => EngineRenameList.NormalizePathKey(i.Original.FullPath) == key);
    }

    /// <summary>Makes the rows follow the engine's items (order and membership) and reads each row again.</summary>
    private void _SyncRows()
    {
        var existing = Items.ToDictionary(r => r.RenameItem);
        var conflicts = List.Conflicts.Select(c => c.Item).ToHashSet();
        List<RenameListRowViewModel> rows = [.. List.Items.Select(item => existing.TryGetValue(item, out var row) ? row : new RenameListRowViewModel(this, item))];
        bool sameOrder = rows.Count == Items.Count && rows.SequenceEqual(Items);
        if (!sameOrder)
        {
            RenameListRowViewModel? selected = SelectedItem;
            Items.Clear();
            foreach (RenameListRowViewModel row in rows)
            {
                Items.Add(row);
            }

            SelectedItem = selected is not null && rows.Contains(selected) ? selected : null;
        }

        foreach (RenameListRowViewModel row in rows)
        {
            row.Refresh(conflicts.Contains(row.RenameItem));
        }

        ItemCount = rows.Count;
        ChangeCount = List.Items.Count(i => i.Status == RenameStatus.Ready);
        PreviewErrorCount = List.Items.Count(i => i.Status == RenameStatus.PreviewError);
        GoCommand.NotifyCanExecuteChanged();
        UndoLastCommitCommand.NotifyCanExecuteChanged();
        RemoveSelectedCommand.NotifyCanExecuteChanged();
        ClearCommand.NotifyCanExecuteChanged();
        RefreshOriginalsCommand.NotifyCanExecuteChanged();
    }

    partial void OnIsBusyChanged(bool value)
    {
        GoCommand.NotifyCanExecuteChanged();
        UndoLastCommitCommand.NotifyCanExecuteChanged();
    }

    private int _Compare(RenameItem left, RenameItem right)
    {
        foreach (RenameListSortKey sortKey in _sortKeys)
        {
            RenameListFieldKey key = sortKey.FieldKey;
            int compare = key == OriginalNameKey ? StringComparer.CurrentCultureIgnoreCase.Compare(left.Original.Name, right.Original.Name)
                : key == NewNameKey ? StringComparer.CurrentCultureIgnoreCase.Compare(left.Preview.Name, right.Preview.Name)
                : key == FolderKey ? StringComparer.CurrentCultureIgnoreCase.Compare(left.Original.DirectoryPath, right.Original.DirectoryPath)
                : RenameListFieldCatalog.IsSortableKey(key) ? RenameListFieldCatalog.CompareForSort(left, key, right)
                : 0;
            if (compare != 0)
            {
                return sortKey.Descending ? -compare : compare;
            }
        }

        return 0;
    }

    /// <summary>The first step of an undo session's preview: the path and times each item had before the logged run.</summary>
    private sealed record RenameListUndoFilter(IReadOnlyDictionary<RenameItem, RenameRunEntry> Targets) : BaseFilter
    {
        public override string Type => "RenameListUndo";

        protected override void ApplyCore(RenameItem item)
        {
            if (!Targets.TryGetValue(item, out RenameRunEntry? entry))
            {
                return;
            }

            item.Preview.FullPath = entry.NewPath;
            foreach (RenamePropertyChange change in entry.Changes.Where(c => c.NewValue is not null))
            {
                if (change.PropertyName == nameof(FileMeta.Attributes))
                {
                    item.Preview.Attributes = Enum.Parse<FileAttributes>(change.NewValue!);
                }
                else if (RenamePropertyNames.ParseLoggedOptionalDate(change.NewValue!) is { } date)
                {
                    _ = change.PropertyName switch
                    {
                        nameof(FileMeta.CreationTime) => item.Preview.CreationTime = date,
                        nameof(FileMeta.LastWriteTime) => item.Preview.LastWriteTime = date,
                        nameof(FileMeta.LastAccessTime) => item.Preview.LastAccessTime = date,
                        _ => date,
                    };
                }
            }
        }
    }

    /// <summary>The last step of every preview: writes the edited metadata cells into the items' previews.</summary>
    private sealed record RenameListOverridesFilter(IReadOnlyDictionary<RenameItem, Dictionary<RenameListFieldKey, string>> Overrides) : BaseFilter
    {
        public override string Type => "RenameListOverrides";

        protected override void ApplyCore(RenameItem item)
        {
            if (!Overrides.TryGetValue(item, out var cells))
            {
                return;
            }

            foreach ((RenameListFieldKey key, string text) in cells)
            {
                FilterTargetText.Set(item, RenameListFieldCatalog.GetField(key).WriteTarget!, text);
            }
        }
    }
}
