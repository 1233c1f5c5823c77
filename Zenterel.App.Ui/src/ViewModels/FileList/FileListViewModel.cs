/*
 * Drives the File List pane. NavigateAsync normalises a path, sets CurrentPath and calls
 * RefreshAsync, which lists the folder on a worker thread using the mask, exclude masks and hidden
 * option read at that moment. It then replaces Entries sorted folders first and loads thumbnails
 * when that view is on. A counter stamped on each listing lets only the newest one touch the
 * entries, the error and the busy flag. Cut and Copy record paths inside this model, Paste hands
 * them to the shell operations, and failures land in OperationError.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Serilog;
using Zenterel.App.Ui.Services.FileList;
using Zenterel.App.Ui.Services.Shell;
using Zenterel.Engine.Config;
using Zenterel.Engine.Logging;
using Zenterel.Models.Config;
using Zenterel.Utils;

namespace Zenterel.App.Ui.ViewModels.FileList;

/// <summary>
/// The File List pane: one folder's entries filtered by the mask, quick filters, exclude masks and the hidden-files
/// option, in six view modes; shell operations on the selection; and "Add selected"/"Add all", which hand paths to
/// <see cref="AddPathsToRenameList"/> (set by the main window).
/// </summary>
public sealed partial class FileListViewModel : ViewModelBase
{
    /// <summary>
    /// The mask history keeps at most this many entries; ApplyMaskAsync drops the oldest from the
    /// end.
    /// </summary>
    private const int MaskHistoryLimit = 20;
    /// <summary>
    /// Thumbnails are decoded at 192 pixels, twice the 96-pixel ThumbnailSize they are shown at.
    /// </summary>
    private const int ThumbnailPixels = 192;

    private readonly IFileShellOperations _operations;
    private readonly IFileShellOpener _opener;
    private readonly ITextClipboard _clipboard;
    /// <summary>
    /// Incremented by every RefreshAsync; a listing or thumbnail pass that finds a different value
    /// after an await is stale and leaves the view alone.
    /// </summary>
    private int _listingVersion;
    /// <summary>
    /// Cut and Copy only record paths here, not on the system clipboard; PasteAsync reads them, and
    /// _clipboardIsCut chooses move over copy.
    /// </summary>
    private IReadOnlyList<string> _clipboardPaths = [];
    private bool _clipboardIsCut;

    public FileListViewModel(string? seedFolder) : this(seedFolder, null, null, null)
    {
    }

    public FileListViewModel(string? seedFolder, IFileShellOperations? operations, IFileShellOpener? opener, ITextClipboard? clipboard)
    {
        // Any null dependency falls back to a default implementation.
        _operations = operations ?? FileShellOperations.CreateDefault();
        _opener = opener ?? FileShellOpener.CreateDefault(reportFailures: true);
        _clipboard = clipboard ?? new DesktopTextClipboard();

        string? remembered = ConfigStore.FileList?.Mask;
        // A blank or missing remembered mask starts at the all-files mask; otherwise the trimmed
        // value is both the applied mask and the box text.
        _mask = string.IsNullOrWhiteSpace(remembered) ? FileListMaskPresets.AllFilesMask : remembered.Trim();
        _maskText = _mask;
        MaskHistory = [_mask];
        QuickFilters = [.. FileListMaskPresets.Categories.Select(c => new FileListQuickFilterItem(c))];
        // Run once the buttons exist so their pressed state matches the starting mask.
        _SyncQuickFilters();

        // Concurrent executions are allowed so a new navigation, refresh or quick filter can start
        // while an earlier listing is still awaited, and _listingVersion decides which result is
        // kept. The other async commands use the default, which disables them while they run.
        NavigateCommand = new AsyncRelayCommand<string?>(NavigateAsync, AsyncRelayCommandOptions.AllowConcurrentExecutions);
        GoUpCommand = new AsyncRelayCommand(GoUpAsync, AsyncRelayCommandOptions.AllowConcurrentExecutions);
        RefreshCommand = new AsyncRelayCommand(RefreshAsync, AsyncRelayCommandOptions.AllowConcurrentExecutions);
        SetViewModeCommand = new RelayCommand<FileListViewMode>(mode => ViewMode = mode);
        ApplyQuickFilterCommand = new AsyncRelayCommand<FileListQuickFilterItem?>(ApplyQuickFilterAsync, AsyncRelayCommandOptions.AllowConcurrentExecutions);
        OpenCommand = new AsyncRelayCommand(OpenSelectedAsync);
        ShowInExplorerCommand = new RelayCommand(_ShowInFileManager);
        ShowPropertiesCommand = new RelayCommand(_ShowProperties);
        CutCommand = new RelayCommand(() => _PutOnClipboard(cut: true));
        CopyCommand = new RelayCommand(() => _PutOnClipboard(cut: false));
        PasteCommand = new AsyncRelayCommand(PasteAsync);
        CopyPathCommand = new AsyncRelayCommand(CopyPathAsync);
        DeleteCommand = new AsyncRelayCommand(DeleteSelectedAsync);
        ShowLogInExplorerCommand = new RelayCommand(_ShowLog);
        AddSelectedCommand = new AsyncRelayCommand(() => _AddToRenameListAsync(SelectedEntries));
        AddAllCommand = new AsyncRelayCommand(() => _AddToRenameListAsync([.. Entries]));

        // The seed folder is used only when FileListPath accepts it as a file-system folder path;
        // otherwise the listing starts in the user profile.
        string start = FileListPath.IsFilesystemFolderPath(seedFolder)
            ? seedFolder!
            : Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        // The constructor cannot await, so the first listing runs on its own; path and listing
        // errors are caught inside and shown as ListingError.
        _ = NavigateAsync(start);
    }

    /// <summary>Set by the main window: adds paths to the Rename List (RenameListViewModel.AddPathsAsync).</summary>
    public Func<IReadOnlyList<string>, Task>? AddPathsToRenameList { get; set; }

    /// <summary>
    /// Changed only by _ReplaceEntries or cleared on a listing error, so its order follows the
    /// current sort.
    /// </summary>
    public ObservableCollection<FileListEntry> Entries { get; } = [];

    /// <summary>The entries selected in the visible list (set by the view).</summary>
    public IReadOnlyList<FileListEntry> SelectedEntries { get; set; } = [];

    /// <summary>The folder shown (null before the first listing).</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanGoUp), nameof(RootPath))]
    private string? _currentPath;

    /// <summary>The mask applied to the listing (files only); <see cref="MaskText"/> is the box's text until applied.</summary>
    [ObservableProperty]
    private string _mask;

    [ObservableProperty]
    private string _maskText;

    public ObservableCollection<string> MaskHistory { get; }

    public IReadOnlyList<FileListQuickFilterItem> QuickFilters { get; }

    /// <summary>
    /// The six Is…View flags are notified with it; OnViewModeChanged starts thumbnail loading when
    /// Thumbnails is chosen.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsReportView), nameof(IsListView), nameof(IsSmallIconsView), nameof(IsLargeIconsView),
        nameof(IsTilesView), nameof(IsThumbnailsView))]
    private FileListViewMode _viewMode = FileListViewMode.Report;

    public bool IsReportView => ViewMode == FileListViewMode.Report;
    public bool IsListView => ViewMode == FileListViewMode.List;
    public bool IsSmallIconsView => ViewMode == FileListViewMode.SmallIcons;
    public bool IsLargeIconsView => ViewMode == FileListViewMode.LargeIcons;
    public bool IsTilesView => ViewMode == FileListViewMode.Tiles;
    public bool IsThumbnailsView => ViewMode == FileListViewMode.Thumbnails;

    /// <summary>Edge of a thumbnail square in the Thumbnails view.</summary>
    public double ThumbnailSize => 96;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasListingError))]
    private string? _listingError;

    public bool HasListingError => ListingError is not null;

    [ObservableProperty]
    private bool _isListingBusy;

    /// <summary>The last shell operation's failure (cleared by the next operation); also logged.</summary>
    [ObservableProperty]
    private string? _operationError;

    /// <summary>
    /// Path.GetDirectoryName returns null for a root such as "C:\", so Go up is off there.
    /// </summary>
    public bool CanGoUp => CurrentPath is not null && Path.GetDirectoryName(CurrentPath) is not null;

    /// <summary>The root of the current folder's drive (the listing error offers it).</summary>
    public string? RootPath => CurrentPath is null ? null : Path.GetPathRoot(CurrentPath);

    /// <summary>
    /// Checked on every read and not notified, so a log folder that appears later is seen only when
    /// the view reads the property again.
    /// </summary>
    public bool CanShowLog => Directory.Exists(LogPaths.UiDefaultDirectoryPath);

    /// <summary>Report-view sort: the column's member path and direction (folders stay first).</summary>
    public string SortMemberPath { get; private set; } = nameof(FileListEntry.Name);

    public bool SortDescending { get; private set; }

    public IAsyncRelayCommand<string?> NavigateCommand { get; }
    public IAsyncRelayCommand GoUpCommand { get; }
    public IAsyncRelayCommand RefreshCommand { get; }
    public IRelayCommand<FileListViewMode> SetViewModeCommand { get; }
    public IAsyncRelayCommand<FileListQuickFilterItem?> ApplyQuickFilterCommand { get; }
    public IAsyncRelayCommand OpenCommand { get; }
    public IRelayCommand ShowInExplorerCommand { get; }
    public IRelayCommand ShowPropertiesCommand { get; }
    public IRelayCommand CutCommand { get; }
    public IRelayCommand CopyCommand { get; }
    public IAsyncRelayCommand PasteCommand { get; }
    public IAsyncRelayCommand CopyPathCommand { get; }
    public IAsyncRelayCommand DeleteCommand { get; }
    public IRelayCommand ShowLogInExplorerCommand { get; }
    public IAsyncRelayCommand AddSelectedCommand { get; }
    public IAsyncRelayCommand AddAllCommand { get; }

    public async Task NavigateAsync(string? path)
    {
        // A blank path does nothing; a path that cannot be normalised sets ListingError and leaves
        // CurrentPath and Entries as they were.
        if (string.IsNullOrWhiteSpace(path))
            return;
        string target;
        try
        {
            target = FileListPath.Normalize(path);
        }
        catch (Exception ex) when (ex is ArgumentException or NotSupportedException or PathTooLongException)
        {
            ListingError = $"\"{path}\" is not a valid folder path: {ex.Message}";
            return;
        }

        // A file path opens its folder: "C:\Docs\a.txt" becomes "C:\Docs".
        if (File.Exists(target) && Path.GetDirectoryName(target) is { } parent)
            target = parent;
        // CurrentPath changes before the listing, so a folder that then fails to list is still the
        // current one, and its error can offer RootPath.
        CurrentPath = target;
        if (ConfigStore.Options.RememberLastFolder)
            ConfigStore.EnsureFileList().LastOpenedDirectory = target;
        await RefreshAsync().ConfigureAwait(true);
    }

    public Task GoUpAsync() =>
        CurrentPath is not null && Path.GetDirectoryName(CurrentPath) is { } parent ? NavigateAsync(parent) : Task.CompletedTask;

    /// <summary>Lists <see cref="CurrentPath"/> again (off the UI thread); a listing that fails shows <see cref="ListingError"/>.</summary>
    public async Task RefreshAsync()
    {
        // A refresh before the first navigation does nothing.
        string? folder = CurrentPath;
        if (folder is null)
            return;
        // Stamps this listing; IsListingBusy stays on until the newest listing finishes.
        int version = ++_listingVersion;
        IsListingBusy = true;
        // Options and mask are read here on the UI thread, and the exclude masks are copied, so
        // the worker lists with the values of this moment.
        var options = ConfigStore.Options;
        IReadOnlyList<string> exclude = options.ExcludeMasksEnabled ? [.. options.ExcludeMasks] : [];
        string mask = Mask;
        bool includeHidden = options.IncludeHidden;
        try
        {
            // ConfigureAwait(true) resumes on the UI thread, where Entries and the bound
            // properties are changed.
            var items = await Task.Run(() => FileListPath.List(folder, mask, exclude, includeHidden)).ConfigureAwait(true);
            // A newer listing started meanwhile, so this result is dropped.
            if (version != _listingVersion)
                return;
            ListingError = null;
            _ReplaceEntries(items.Select(i => new FileListEntry(i)));
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or System.Security.SecurityException or ArgumentException)
        {
            if (version != _listingVersion)
                return;
            Log.Warning(ex, "The File List could not list {Folder}.", folder);
            // The old folder's entries are cleared so they do not show under the new path.
            Entries.Clear();
            ListingError = $"{folder} cannot be listed: {ex.Message}";
        }
        finally
        {
            // Only the newest listing clears the busy flag, so a stale one finishing early does
            // not end the busy state of the one still running.
            if (version == _listingVersion)
                IsListingBusy = false;
        }

        // Thumbnails follow the listing only when it is still current; _LoadThumbnailsAsync itself
        // returns at once outside the Thumbnails view.
        if (version == _listingVersion)
            await _LoadThumbnailsAsync(version).ConfigureAwait(true);
    }

    /// <summary>Applies <see cref="MaskText"/> (blank: all files), remembers it in the history and lists again.</summary>
    public Task ApplyMaskAsync()
    {
        // Blank text means all files, and the trimmed text is written back to the box. An
        // unchanged mask, compared ordinally, does not list again.
        string text = string.IsNullOrWhiteSpace(MaskText) ? FileListMaskPresets.AllFilesMask : MaskText.Trim();
        if (MaskText != text)
            MaskText = text;
        if (text == Mask)
            return Task.CompletedTask;
        Mask = text;
        // History is matched ignoring case, so "*.JPG" after "*.jpg" lists again but adds no
        // entry; a new mask goes first and the list is cut back to MaskHistoryLimit.
        if (!MaskHistory.Contains(text, StringComparer.OrdinalIgnoreCase))
        {
            MaskHistory.Insert(0, text);
            while (MaskHistory.Count > MaskHistoryLimit)
                MaskHistory.RemoveAt(MaskHistory.Count - 1);
        }

        // Stored in the file-list config, which the constructor reads back as the remembered mask.
        ConfigStore.EnsureFileList().Mask = text;
        _SyncQuickFilters();
        return RefreshAsync();
    }

    /// <summary>A quick-filter button: its mask, or back to all files when it is already on.</summary>
    public Task ApplyQuickFilterAsync(FileListQuickFilterItem? item)
    {
        if (item is null)
            return Task.CompletedTask;
        // Toggle: when the current mask already matches the button's category, the button goes
        // back to all files; otherwise its mask replaces the current one.
        MaskText = FileListMaskPresets.MatchesCategory(Mask, item.Mask) ? FileListMaskPresets.AllFilesMask : item.Mask;
        return ApplyMaskAsync();
    }

    /// <summary>The Exclude masks dialog's model, filled from the options.</summary>
    public ExcludeMasksDialogViewModel CreateExcludeMasksDialogViewModel() =>
        new(ConfigStore.Options.ExcludeMasksEnabled, ConfigStore.Options.ExcludeMasks);

    /// <summary>Stores the dialog's masks in the options (saved to the settings file) and lists again.</summary>
    public Task ApplyExcludeMasksAsync(ExcludeMasksDialogViewModel dialog)
    {
        var options = ConfigStore.Options;
        // The options change in memory before saving, so a save that fails is only logged and the
        // listing still uses the new masks.
        options.ExcludeMasksEnabled = dialog.IsEnabled;
        options.ExcludeMasks = [.. WildcardMask.ParseEditorText(dialog.MasksText)];
        try
        {
            ConfigStore.Save();
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            Log.Warning(ex, "The exclude masks could not be saved.");
        }

        return RefreshAsync();
    }

    /// <summary>Report-view header click: sorts by that column, a second click on it reverses the order.</summary>
    public void SortBy(string memberPath)
    {
        // Clicking the sorted column flips the direction, and any other column starts ascending:
        // Name ascending, Name again gives descending, then Type gives Type ascending. The current
        // entries are re-sorted without listing again.
        SortDescending = memberPath == SortMemberPath && !SortDescending;
        SortMemberPath = memberPath;
        _ReplaceEntries([.. Entries]);
    }

    /// <summary>Double-click or Enter on an entry: opens it, or adds it to the Rename List when the option says so.</summary>
    public Task ActivateAsync(FileListEntry entry)
    {
        // The option decides for every entry, folders included, so with it on a double-clicked
        // folder is added rather than entered.
        if (ConfigStore.Options.DoubleClickAddsToRenameList)
            return _AddToRenameListAsync([entry]);
        return _OpenAsync(entry);
    }

    /// <summary>"Open": a selected folder is entered, selected files open in their default app.</summary>
    public async Task OpenSelectedAsync()
    {
        // When any folder is selected the first one is entered and the selected files are ignored.
        if (SelectedEntries.FirstOrDefault(e => e.IsFolder) is { } folder)
        {
            await NavigateAsync(folder.FullPath).ConfigureAwait(true);
            return;
        }

        // ToList snapshots the selection, which the view may replace between awaits.
        foreach (var entry in SelectedEntries.ToList())
            await _OpenAsync(entry).ConfigureAwait(true);
    }

    public async Task PasteAsync()
    {
        // Nothing happens without recorded paths or a current folder. The main window's handle,
        // when found, is passed as ownerHwnd.
        if (_clipboardPaths.Count == 0 || CurrentPath is null)
            return;
        var result = _clipboardIsCut
            ? _operations.Move(_clipboardPaths, CurrentPath, ShellOwnerHwnd.TryGetMainWindowHandle())
            : _operations.Copy(_clipboardPaths, CurrentPath, ShellOwnerHwnd.TryGetMainWindowHandle());
        // Only a successful move clears the paths, so a second paste cannot move them again;
        // copied paths stay for further pastes, and a failed or cancelled move keeps them.
        if (_clipboardIsCut && result.Success)
            _clipboardPaths = [];
        _Report(result, "Paste");
        // The folder is listed again whatever the result, since an operation that failed part-way
        // can still have handled its first paths.
        await RefreshAsync().ConfigureAwait(true);
    }

    /// <summary>The selected entries' full paths (one a line), or the current folder's when nothing is selected.</summary>
    public async Task CopyPathAsync()
    {
        // With nothing selected the current folder's path is copied, and with neither there is
        // nothing to do; several paths are joined one per line.
        IReadOnlyList<string> paths = SelectedEntries.Count > 0 ? [.. SelectedEntries.Select(e => e.FullPath)]
            : CurrentPath is null ? [] : [CurrentPath];
        if (paths.Count == 0)
            return;
        try
        {
            await _clipboard.SetTextAsync(string.Join(Environment.NewLine, paths)).ConfigureAwait(true);
            OperationError = null;
        }
        catch (Exception ex) when (ex is InvalidOperationException or IOException)
        {
            _Fail("Copy path", ex.Message);
        }
    }

    /// <summary>Deletes the selection (to the recycle bin / trash) and lists again.</summary>
    public async Task DeleteSelectedAsync()
    {
        if (SelectedEntries.Count == 0)
            return;
        // Always to the recycle bin; the result is reported and the folder listed again.
        var result = _operations.Delete([.. SelectedEntries.Select(e => e.FullPath)], recycle: true, ShellOwnerHwnd.TryGetMainWindowHandle());
        _Report(result, "Delete");
        await RefreshAsync().ConfigureAwait(true);
    }

    /// <summary>
    /// Entering the Thumbnails view loads the missing pictures for the current listing; the task is
    /// not awaited.
    /// </summary>
    partial void OnViewModeChanged(FileListViewMode value)
    {
        if (value == FileListViewMode.Thumbnails)
            _ = _LoadThumbnailsAsync(_listingVersion);
    }

    private async Task _OpenAsync(FileListEntry entry)
    {
        if (entry.IsFolder)
        {
            await NavigateAsync(entry.FullPath).ConfigureAwait(true);
            return;
        }

        _Shell("Open", () => _opener.OpenWithDefaultApp(entry.FullPath));
    }

    private async Task _AddToRenameListAsync(IReadOnlyList<FileListEntry> entries)
    {
        // Without entries, or before the main window sets AddPathsToRenameList, nothing is added.
        if (entries.Count == 0 || AddPathsToRenameList is null)
            return;
        await AddPathsToRenameList([.. entries.Select(e => e.FullPath)]).ConfigureAwait(true);
    }

    private void _PutOnClipboard(bool cut)
    {
        if (SelectedEntries.Count == 0)
            return;
        // Replaces any earlier cut or copy.
        _clipboardPaths = [.. SelectedEntries.Select(e => e.FullPath)];
        _clipboardIsCut = cut;
    }

    private void _ShowInFileManager()
    {
        // With a selection the first entry is revealed in its folder; otherwise the current folder
        // itself is opened.
        if (SelectedEntries.FirstOrDefault() is { } entry)
            _Shell("Show in Explorer", () => _opener.RevealInFileManager(entry.FullPath));
        else if (CurrentPath is not null)
            _Shell("Show in Explorer", () => _opener.OpenFolderInFileManager(CurrentPath));
    }

    private void _ShowProperties()
    {
        // The first selected entry, else the current folder.
        if ((SelectedEntries.FirstOrDefault()?.FullPath ?? CurrentPath) is { } path)
            _Shell("Properties", () => _opener.ShowProperties(path));
    }

    private void _ShowLog() => _Shell("Show log", () => _opener.OpenFolderInFileManager(LogPaths.UiDefaultDirectoryPath));

    /// <summary>
    /// Only InvalidOperationException is caught, the type the opener contract uses for failures;
    /// success clears the previous error.
    /// </summary>
    private void _Shell(string what, Action action)
    {
        try
        {
            action();
            OperationError = null;
        }
        catch (InvalidOperationException ex)
        {
            _Fail(what, ex.Message);
        }
    }

    private void _Report(FileShellOperationResult result, string what)
    {
        // A user cancel is not an error, so it clears OperationError like success does.
        if (result.Success || result.Cancelled)
            OperationError = null;
        else
            _Fail(what, result.ErrorMessage ?? "failed");
    }

    private void _Fail(string what, string message)
    {
        Log.Warning("File List {Operation} failed: {Message}", what, message);
        // Shown as "Paste: <message>" and logged with the operation name.
        OperationError = $"{what}: {message}";
    }

    private void _SyncQuickFilters()
    {
        foreach (var item in QuickFilters)
            item.SyncPressed(Mask);
    }

    private void _ReplaceEntries(IEnumerable<FileListEntry> entries)
    {
        // OrderBy(!IsFolder) puts folders (false) before files, and _Compare orders within each
        // group, so reversing the sort never moves files above folders.
        var sorted = entries.OrderBy(e => !e.IsFolder).ThenBy(e => e, Comparer<FileListEntry>.Create(_Compare)).ToList();
        Entries.Clear();
        foreach (var entry in sorted)
            Entries.Add(entry);
    }

    private int _Compare(FileListEntry a, FileListEntry b)
    {
        // Name is the tie-breaker for every other column.
        int byName = string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase);
        // Any other member path, Name included, sorts by name. Length is null only for folders,
        // and Nullable.Compare orders null first, though folders are already grouped apart.
        int result = SortMemberPath switch
        {
            nameof(FileListEntry.LastWriteTime) => a.LastWriteTime.CompareTo(b.LastWriteTime),
            nameof(FileListEntry.Type) => string.Compare(a.Type, b.Type, StringComparison.CurrentCultureIgnoreCase),
            nameof(FileListEntry.Length) => Nullable.Compare(a.Length, b.Length),
            _ => byName,
        };
        if (result == 0)
            result = byName;
        // Descending negates the whole result, the name tie-break included.
        return SortDescending ? -result : result;
    }

    /// <summary>
    /// Loads one picture at a time on a worker thread, skipping folders, entries already done and
    /// files FileListIcons says have no thumbnail; the snapshot list keeps the loop valid when
    /// Entries is replaced.
    /// </summary>
    private async Task _LoadThumbnailsAsync(int version)
    {
        if (!IsThumbnailsView)
            return;
        foreach (var entry in Entries.Where(e => !e.IsFolder && !e.HasLoadedThumbnail && FileListIcons.HasThumbnail(e.FullPath)).ToList())
        {
            var bitmap = await Task.Run(() => FileListIcons.TryLoadThumbnail(entry.FullPath, ThumbnailPixels)).ConfigureAwait(true);
            // A new listing or leaving the view stops the pass; entries already done keep their
            // pictures, and the next pass skips them.
            if (version != _listingVersion || !IsThumbnailsView)
                return;
            // A null result keeps the icon as the picture.
            if (bitmap is not null)
                entry.SetThumbnail(bitmap);
        }
    }
}
