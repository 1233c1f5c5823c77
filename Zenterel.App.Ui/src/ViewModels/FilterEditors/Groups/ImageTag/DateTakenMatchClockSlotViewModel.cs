/*
 * Holds one photo slot: a file path, its file name, its date taken and a small thumbnail. The slot
 * can be filled from a dropped path or by stepping through a list of rename items, which it gets
 * from the delegates passed to Configure. Seeding reloads that list; when the path matches an
 * item, the slot selects that index, otherwise it shows the file with no selection. Every applied
 * path goes through _ApplyPath, which refreshes all displayed values and raises Changed. The date
 * comes from the item's loaded tag overlay when its file kind is known, otherwise it is read from
 * disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.Services.FileList;
using Zenterel.App.Ui.ViewModels.RenameList;
using Zenterel.Metadata.Image;
using Zenterel.Models.Rename;
using Zenterel.Models.Tags.Image;
using Zenterel.Utils;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.ImageTag;

internal sealed partial class DateTakenMatchClockSlotViewModel : RenameListItemNavigatorViewModel, IDisposable
{
	/// <summary>
	/// FileName starts as this text and keeps it until a path is applied.
	/// </summary>
	public const string PlaceholderText = "[ Drag a photo here ]";

	/// <summary>
	/// Both resolvers stay null until Configure runs; a null resolver makes lookups give null and
	/// the list empty.
	/// </summary>
	private Func<string, RenameItem?>? _resolveRenameItemByFullPath;
	private Func<IReadOnlyList<RenameItem>>? _resolveRenameItems;

	[ObservableProperty]
	private IImage? _thumbnail;

	public event EventHandler? Changed;

	/// <summary>
	/// An empty FullPath means the slot has no file, which is what HasFile tests.
	/// </summary>
	public string FullPath { get; private set; } = string.Empty;

	[ObservableProperty]
	private string _fileName = PlaceholderText;

	[ObservableProperty]
	private string _dateText = string.Empty;

	public DateTakenMatchClockSlotViewModel(string title)
	{
		ArgumentException.ThrowIfNullOrWhiteSpace(title);
		Title = title;
		// A new slot starts with no selected item (index -1).
		SetItemIndex(-1);
		SyncItemIndexLabel();
	}

	public string Title { get; }

	public DateTime? DateTaken { get; private set; }

	public bool HasFile => FullPath.Length > 0;

	public void Configure(
		Func<IReadOnlyList<RenameItem>>? resolveRenameItems,
		Func<string, RenameItem?>? resolveRenameItemByFullPath)
	{
		_resolveRenameItems = resolveRenameItems;
		_resolveRenameItemByFullPath = resolveRenameItemByFullPath;
	}

	/// <summary>
	/// Finds the shown path again in the reloaded list so the selection follows the item to its new
	/// index. If the path is gone, the index becomes -1 and the current file stays on screen.
	/// </summary>
	public void RefreshRenameItems()
	{
		_ReloadRenameItems();
		SetItemIndex(HasFile ? _FindItemIndex(FullPath) : -1);
		ApplyCurrentItem();
	}

	public void Dispose() => _SetThumbnail(null);

	/// <summary>
	/// Returns false only for a blank path. Any other path returns true, even when no list item
	/// matches it or the file does not exist.
	/// </summary>
	public bool SeedFromPath(string fullPath)
	{
		if (string.IsNullOrWhiteSpace(fullPath))
		{
			return false;
		}

		_ReloadRenameItems();
		var listItem = _resolveRenameItemByFullPath?.Invoke(fullPath);
		// The search uses the resolved item's original path, not the argument.
		var existingIndex = listItem is null ? -1 : _FindItemIndex(listItem.Original.FullPath);
		if (existingIndex >= 0)
		{
			SetItemIndex(existingIndex);
			ApplyCurrentItem();
			return true;
		}

		// The path is outside the list, so navigation starts with no item while the file is still
		// shown.
		SetItemIndex(-1);
		_ApplyPath(fullPath, listItem);
		SyncItemIndexLabel();
		NotifyNavigationChanged();
		return true;
	}

	/// <summary>
	/// Accepts only paths that the resolver maps to an item, then seeds with that item's original
	/// path.
	/// </summary>
	public bool TryApplyRenameListDrop(string? fullPathFromRenameList)
	{
		if (string.IsNullOrEmpty(fullPathFromRenameList))
		{
			return false;
		}

		var listItem = _resolveRenameItemByFullPath?.Invoke(fullPathFromRenameList);
		return listItem is not null && SeedFromPath(listItem.Original.FullPath);
	}

	protected override void PrepareNavigation() => _ReloadRenameItems();

	protected override void ApplyCurrentItem()
	{
		// With an empty list or no selection, the shown file is kept and only the label and
		// navigation state update.
		if (RenameItemCount == 0 || ItemIndex < 0)
		{
			SyncItemIndexLabel();
			NotifyNavigationChanged();
			return;
		}

		var listItem = RenameItems[ItemIndex];
		_ApplyPath(listItem.Original.FullPath, listItem);
		SyncItemIndexLabel();
		NotifyNavigationChanged();
	}

	/// <summary>
	/// A null resolver or a null result both give an empty list.
	/// </summary>
	private void _ReloadRenameItems() => ReplaceRenameItems(_resolveRenameItems?.Invoke() ?? []);

	private int _FindItemIndex(string fullPath)
	{
		for (var i = 0; i < RenameItemCount; i++)
		{
			// Uses the OS path comparer, and the first match wins.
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
		FileName = Path.GetFileName(fullPath);
		DateTaken = _ResolveDateTaken(listItem, fullPath);
		DateText = ImageTagFieldText.FormatDateTaken(DateTaken);
		_SetThumbnail(_TryLoadThumbnail(fullPath));
		// These members are plain properties, not generated observable ones, so their change
		// notices are raised by hand.
		OnPropertyChanged(nameof(HasFile));
		OnPropertyChanged(nameof(FullPath));
		OnPropertyChanged(nameof(DateTaken));
		// Raised on every apply, even when the same path is applied again.
		Changed?.Invoke(this, EventArgs.Empty);
	}

	private static DateTime? _ResolveDateTaken(RenameItem? listItem, string path)
	{
		// Also falls back to the disk read when there is no list item.
		if (listItem is not null && _UsesLoadedOverlay(listItem))
		{
			return DateTakenOverlayRead.TryGet(listItem.Preview.ImageTagOverlay);
		}

		return DateTakenDiskReader.TryRead(path);
	}

	private static bool _UsesLoadedOverlay(RenameItem item) =>
		item.Preview.ImageTagOverlay.FileKind != ImageTagFileKind.Unknown;

	/// <summary>
	/// Returns null when the file is missing or when loading throws one of the listed exceptions.
	/// </summary>
	private static IImage? _TryLoadThumbnail(string path)
	{
		if (!File.Exists(path))
		{
			return null;
		}

		try
		{
			var length = new FileInfo(path).Length;
			return ImageThumbnailLoader.TryLoad(path, length, 96);
		}
		catch (Exception ex) when (ex is IOException
			or UnauthorizedAccessException
			or ArgumentException
			or InvalidOperationException
			or NotSupportedException
			or TypeInitializationException)
		{
			return null;
		}
	}

	private void _SetThumbnail(IImage? image)
	{
		var previous = Thumbnail;
		// Assigning the same instance again returns early, so an image that is still shown is
		// never disposed.
		if (ReferenceEquals(previous, image))
		{
			return;
		}

		if (previous is IDisposable disposable)
		{
			// The new image is assigned before the old one is disposed, so the property never
			// holds a disposed image.
			Thumbnail = image;
			disposable.Dispose();
		}
		else
		{
			Thumbnail = image;
		}
	}
}
