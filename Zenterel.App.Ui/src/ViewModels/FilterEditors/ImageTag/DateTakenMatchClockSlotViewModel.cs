/*
 * Holds one photo slot for the date-taken shift editor. A seeded path is looked up in the rename
 * list supplied through Configure; when it is found there, the slot selects that index and can
 * navigate the list. When it is not found, the slot shows the raw path with index -1. Applying a
 * path sets the file name, date taken, date text and thumbnail, then raises Changed. The slot owns
 * its thumbnail: it disposes the old image whenever it is replaced, and again on Dispose.
 */
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.Services.FileList;
using Zenterel.App.Ui.ViewModels.RenameList;
using Zenterel.Metadata.Image;
using Zenterel.Models.Rename;
using Zenterel.Models.Tags.Image;
using Zenterel.Utils;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.ImageTag;

/// <summary>One drop target for matching photos (navigate per-photo list).</summary>
internal sealed partial class DateTakenMatchClockSlotViewModel : RenameListItemNavigatorViewModel, IDisposable
{
    /// <summary>
    /// Initial FileName, shown until a path is applied; later updates never restore it.
    /// </summary>
    public const string PlaceholderText = "[ Drag a photo here ]";

    /// <summary>
    /// Both resolvers stay null until Configure is called; a null list resolver makes the slot's
    /// list empty, and a null path resolver forces the raw-path fallback in SeedFromPath.
    /// </summary>
    private Func<IReadOnlyList<RenameItem>>? m_ResolveRenameItems;
    private Func<string, RenameItem?>? m_ResolveRenameItemByFullPath;

    public DateTakenMatchClockSlotViewModel(string title)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(title);
        Title = title;
        // Index -1 means nothing is selected, and ApplyCurrentItem then leaves the shown path
        // untouched.
        SetItemIndex(-1);
        SyncItemIndexLabel();
    }

    public string Title { get; }

    public string FullPath { get; private set; } = string.Empty;

    [ObservableProperty]
    private string _fileName = PlaceholderText;

    [ObservableProperty]
    private string _dateText = string.Empty;

    [ObservableProperty]
    private IImage? _thumbnail;

    public DateTime? DateTaken { get; private set; }

    /// <summary>
    /// This value is computed from FullPath, so _ApplyPath has to raise its change notification by
    /// hand.
    /// </summary>
    public bool HasFile => FullPath.Length > 0;

    /// <summary>Fired after the slot changes (so the units editor can refresh its delta).</summary>
    public event EventHandler? Changed;

    public void Configure(
        Func<IReadOnlyList<RenameItem>>? resolveRenameItems,
        Func<string, RenameItem?>? resolveRenameItemByFullPath)
    {
        m_ResolveRenameItems = resolveRenameItems;
        m_ResolveRenameItemByFullPath = resolveRenameItemByFullPath;
    }

    /// <summary>Reload names/thumbnail after clock side filters are redone (same index when possible).</summary>
    public void RefreshRenameItems()
    {
        _ReloadRenameItems();
        // The index is looked up again because the reloaded list may order the items differently
        // or drop the file; if the file is gone, the index becomes -1 and the last shown path
        // stays.
        SetItemIndex(HasFile ? _FindItemIndex(FullPath) : -1);
        ApplyCurrentItem();
    }

    public void Dispose() => _SetThumbnail(null);

    /// <summary>Prefer a <see cref="RenameItem"/> (for filter overlay); falls back to raw path.</summary>
    public bool SeedFromPath(string fullPath)
    {
        // A blank path returns false and changes nothing.
        if (string.IsNullOrWhiteSpace(fullPath))
        {
            return false;
        }

        // The list is reloaded first so the index search runs against current items.
        _ReloadRenameItems();
        var listItem = m_ResolveRenameItemByFullPath?.Invoke(fullPath);
        var listIndex = listItem is null ? -1 : _FindItemIndex(listItem.Original.FullPath);
        if (listIndex >= 0)
        {
            SetItemIndex(listIndex);
            ApplyCurrentItem();
            return true;
        }

        // The file is not in the list, so the raw path is shown. listItem may still be non-null
        // here, and its overlay can then supply the date. This case still returns true.
        SetItemIndex(-1);
        _ApplyPath(fullPath, listItem);
        SyncItemIndexLabel();
        NotifyNavigationChanged();
        return true;
    }

    public bool TryApplyRenameListDrop(string fullPathFromRenameList)
    {
        if (string.IsNullOrEmpty(fullPathFromRenameList))
        {
            return false;
        }

        // A drop is only accepted when the resolver knows the path; SeedFromPath may still fall
        // back to the raw path if the item is absent from the reloaded list.
        var listItem = m_ResolveRenameItemByFullPath?.Invoke(fullPathFromRenameList);
        return listItem is { } && SeedFromPath(listItem.Original.FullPath);
    }

    protected override void PrepareNavigation() => _ReloadRenameItems();

    protected override void ApplyCurrentItem()
    {
        // With an empty list or no selection, the current path is kept and only the label and
        // navigation state are refreshed.
        if (RenameItemCount == 0 || ItemIndex < 0)
        {
            SyncItemIndexLabel();
            NotifyNavigationChanged();
            return;
        }

        var item = RenameItems[ItemIndex];
        _ApplyPath(item.Original.FullPath, item);
        SyncItemIndexLabel();
        NotifyNavigationChanged();
    }

    private void _ReloadRenameItems() => ReplaceRenameItems(m_ResolveRenameItems?.Invoke() ?? []);

    private int _FindItemIndex(string fullPath)
    {
        for (var i = 0; i < RenameItemCount; i++)
        {
            // Linear scan with OS path comparison; the first match wins.
            if (PathComparers.Os.Equals(RenameItems[i].Original.FullPath, fullPath))
            {
                return i;
            }
        }

        return -1;
    }

    private void _ApplyPath(string fullPath, RenameItem? listItem)
    {
        FullPath = fullPath;
        FileName = System.IO.Path.GetFileName(fullPath);
        // DateTaken must be set before DateText, which formats it.
        DateTaken = _ResolveDateTaken(listItem, fullPath);
        DateText = ImageTagFieldText.FormatDateTaken(DateTaken);
        _SetThumbnail(_TryLoadThumbnail(fullPath));

        // These properties have no generated notifications; Changed fires last so listeners read
        // fully updated values.
        OnPropertyChanged(nameof(HasFile));
        OnPropertyChanged(nameof(FullPath));
        OnPropertyChanged(nameof(DateTaken));
        Changed?.Invoke(this, EventArgs.Empty);
    }

    private static DateTime? _ResolveDateTaken(RenameItem? listItem, string path)
    {
        // A loaded overlay (file kind not Unknown) is preferred and yields null when it has no
        // date; otherwise the file on disk is read.
        if (listItem is not null && _UsesLoadedOverlay(listItem))
        {
            return DateTakenOverlayRead.TryGet(listItem.Preview.ImageTagOverlay, default(DateTime?));
        }

        return DateTakenDiskReader.TryRead(path);
    }

    private static bool _UsesLoadedOverlay(RenameItem item) =>
        item.Preview.ImageTagOverlay.FileKind != ImageTagFileKind.Unknown;

    private static IImage? _TryLoadThumbnail(string path)
    {
        // A missing file yields no thumbnail instead of an exception.
        if (!File.Exists(path))
        {
            return null;
        }

        // Only the listed exception types become a null thumbnail; any other exception propagates.
        try
        {
            var fileSize = new FileInfo(path).Length;
            return ImageThumbnailLoader.TryLoad(path, fileSize, 96);
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or ArgumentException
                                              or InvalidOperationException or NotSupportedException or TypeInitializationException)
        {
            return null;
        }
    }

    private void _SetThumbnail(IImage? image)
    {
        // Assigning the same instance again must not dispose the image being kept.
        if (ReferenceEquals(Thumbnail, image))
        {
            return;
        }

        if (Thumbnail is IDisposable old)
        {
            // The new image is assigned before the old one is disposed, so bindings switch away
            // from the old image first.
            Thumbnail = image;
            old.Dispose();
        }
        else
        {
            Thumbnail = image;
        }
    }
}
