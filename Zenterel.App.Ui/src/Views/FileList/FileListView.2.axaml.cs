/*
 * Builds the file list's right-click menu in code: a flat list of commands, then a "File List
 * type" submenu, then Refresh and Go up. Most items bind their Command by property name to the
 * DataContext they inherit from the menu. "Add selected" and "Add all" instead bind to properties
 * on the element named FileListRoot, found through a name scope captured from this control. The
 * view-mode items share one command, pass an enum parameter and show their radio check through
 * one-way bindings.
 */
using System;

using Avalonia.Controls;
using Avalonia.Data;

using Zenterel.Models.Config;

namespace Zenterel.App.Ui.Views.FileList;

public partial class FileListView : UserControl
{
	private ContextMenu BuildContextMenu()
	{
		// Binding.NameScope takes a weak reference, so the scope is captured once here and shared
		// by both ElementName bindings below. The menu opens in its own popup, so ElementName
		// lookup cannot reach this control's names unless the scope is passed in. If the control
		// has no name scope yet, the reference holds null.
		WeakReference<INameScope?> nameScope = new WeakReference<INameScope?>(NameScope.GetNameScope(this));

		ContextMenu contextMenu = new ContextMenu();
		// A binding with a path and no source resolves against the inherited DataContext, so the
		// view model must expose a property named OpenElementCommand.
		contextMenu.Items.Add(new MenuItem()
		{
			Header = "Open",
			[!MenuItem.CommandProperty] = new Binding("OpenElementCommand"),
		});

		contextMenu.Items.Add(new Separator());

		// With ElementName set, the path is read from the FileListRoot control itself, not from
		// its DataContext, so AddSelectedCommand must be a property of that control.
		contextMenu.Items.Add(
			new MenuItem()
			{
				Header = "Add selected",
				[!MenuItem.CommandProperty] = new Binding("AddSelectedCommand")
				{
					ElementName = "FileListRoot",
					NameScope = nameScope,
				}
			}
		);

		contextMenu.Items.Add(
			new MenuItem()
			{
				Header = "Add all",
				[!MenuItem.CommandProperty] = new Binding("AddAllCommand")
				{
					ElementName = "FileListRoot",
					NameScope = nameScope,
				}
			}
		);

		contextMenu.Items.Add(new Separator());

		contextMenu.Items.Add(new MenuItem
		{
			Header = "Show in Explorer",
			[!MenuItem.CommandProperty] = new Binding("ShowInExplorerCommand"),
		});

		// InputGesture only shows the shortcut text beside the header. The key handling itself has
		// to come from elsewhere, for example from the AppShortcuts values used in key bindings.
		contextMenu.Items.Add(new MenuItem
		{
			Header = "Properties",
			InputGesture = Ui.Input.AppShortcuts.ShowProperties,
			[!MenuItem.CommandProperty] = new Binding("PropertiesCommand"),
		});

		contextMenu.Items.Add(new MenuItem
		{
			Header = "Cut",
			InputGesture = Ui.Input.AppShortcuts.FileListCut,
			[!MenuItem.CommandProperty] = new Binding("CutToClipboardCommand"),
		});

		contextMenu.Items.Add(new MenuItem
		{
			Header = "Copy",
			InputGesture = Ui.Input.AppShortcuts.FileListCopy,
			[!MenuItem.CommandProperty] = new Binding("CopyToClipboardCommand"),
		});

		contextMenu.Items.Add(new MenuItem
		{
			Header = "Paste",
			InputGesture = Ui.Input.AppShortcuts.FileListPaste,
			[!MenuItem.CommandProperty] = new Binding("PasteFromClipboardCommand"),
		});

		contextMenu.Items.Add(new MenuItem
		{
			Header = "Copy path",
			[!MenuItem.CommandProperty] = new Binding("CopyPathToFirstElementCommand"),
		});

		contextMenu.Items.Add(new MenuItem
		{
			Header = "Delete",
			InputGesture = Ui.Input.AppShortcuts.FileListDelete,
			[!MenuItem.CommandProperty] = new Binding("DeleteCommand"),
		});

		contextMenu.Items.Add(new Separator());

		// Every child runs SetFileListViewModeCommand with its own FileListViewMode value. For
		// example, clicking "Report" executes it with FileListViewMode.Report. The radio check is
		// not set by the click: it follows IsFileListViewModeReport one-way, so the view model has
		// to report property changes for the check to move.
		contextMenu.Items.Add(
			new MenuItem()
			{
				Header = "File List type",
				Items =
				{
					new MenuItem
					{
						// This item's pattern repeats for every mode. When adding a mode, keep the
						// CommandParameter, the Is… property and the gesture matched, or the check
						// will not follow the selection.
						Header = "Large icons",
						[!MenuItem.CommandProperty] = new Binding("SetFileListViewModeCommand"),
						CommandParameter = FileListViewMode.LargeIcons,
						[!MenuItem.IsCheckedProperty] = new Binding("IsFileListViewModeLargeIcons")
						{
							Mode = BindingMode.OneWay,
						},
						InputGesture = Ui.Input.AppShortcuts.ViewLargeIcons,
						ToggleType = MenuItemToggleType.Radio
					},
					new MenuItem
					{
						Header = "Small icons",
						[!MenuItem.CommandProperty] = new Binding("SetFileListViewModeCommand"),
						CommandParameter = FileListViewMode.SmallIcons,
						[!MenuItem.IsCheckedProperty] = new Binding("IsFileListViewModeSmallIcons")
						{
							Mode = BindingMode.OneWay,
						},
						InputGesture = Ui.Input.AppShortcuts.ViewSmallIcons,
						ToggleType = MenuItemToggleType.Radio
					},
					new MenuItem
					{
						Header = "Report",
						[!MenuItem.CommandProperty] = new Binding("SetFileListViewModeCommand"),
						CommandParameter = FileListViewMode.Report,
						[!MenuItem.IsCheckedProperty] = new Binding("IsFileListViewModeReport")
						{
							Mode = BindingMode.OneWay,
						},
						InputGesture = Ui.Input.AppShortcuts.ViewReport,
						ToggleType = MenuItemToggleType.Radio
					},
					new MenuItem
					{
						Header = "List",
						[!MenuItem.CommandProperty] = new Binding("SetFileListViewModeCommand"),
						CommandParameter = FileListViewMode.List,
						[!MenuItem.IsCheckedProperty] = new Binding("IsFileListViewModeList")
						{
							Mode = BindingMode.OneWay,
						},
						InputGesture = Ui.Input.AppShortcuts.ViewList,
						ToggleType = MenuItemToggleType.Radio
					},

					new MenuItem
					{
						Header = "Tiles",
						[!MenuItem.CommandProperty] = new Binding("SetFileListViewModeCommand"),
						CommandParameter = FileListViewMode.Tiles,
						[!MenuItem.IsCheckedProperty] = new Binding("IsFileListViewModeTiles")
						{
							Mode = BindingMode.OneWay,
						},
						InputGesture = Ui.Input.AppShortcuts.ViewTiles,
						ToggleType = MenuItemToggleType.Radio
					},
					new MenuItem
					{
						Header = "Thumbnails",
						[!MenuItem.CommandProperty] = new Binding("SetFileListViewModeCommand"),
						CommandParameter = FileListViewMode.Thumbnails,
						[!MenuItem.IsCheckedProperty] = new Binding("IsFileListViewModeThumbnails")
						{
							Mode = BindingMode.OneWay,
						},
						InputGesture = Ui.Input.AppShortcuts.ViewThumbnails,
						ToggleType = MenuItemToggleType.Radio
					},
				},
			}
		);

		contextMenu.Items.Add(new Separator());

		// Refresh and Go up are bound by name to the DataContext, the same way as Open.
		contextMenu.Items.Add(new MenuItem
		{
			Header = "Refresh",
			[!MenuItem.CommandProperty] = new Binding("RefreshFileListCommand"),
		});

		contextMenu.Items.Add(new MenuItem
		{
			Header = "Go up",
			[!MenuItem.CommandProperty] = new Binding("GoUpCommand"),
		});

		// Each call builds a fresh menu, so changes to the bindings only take effect where the
		// result is assigned.
		return contextMenu;
	}
}
