/*
 * Builds the file list's right-click menu in code, with items in the order they are added. Most
 * items bind their Command by path against the menu's DataContext. The two Add items bind to
 * command properties on this view instead. The view-mode submenu items all share
 * SetViewModeCommand, differ only by CommandParameter, and take their radio check state one-way
 * from per-mode flags on the DataContext.
 */
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Zenterel.App.Ui.Input;
using Zenterel.Models.Config;

namespace Zenterel.App.Ui.Views.FileList;

public partial class FileListView : UserControl
{
    /// <summary>
    /// A new menu and new items are created on every call, so nothing is shared between menus built
    /// by separate calls.
    /// </summary>
    private ContextMenu CreateFileListContextMenu()
    {
        var menu = new ContextMenu();

        // A binding with no Source resolves the path against the DataContext the menu has at
        // runtime.
        menu.Items.Add(CreateCommandItem("Open", "OpenCommand"));
        menu.Items.Add(new Separator());

        // These commands live on the view itself rather than on the view model.
        menu.Items.Add(new MenuItem
        {
            Header = "Add selected",
            [!MenuItem.CommandProperty] = new Binding(AddSelectedCommandProperty.Name) { Source = this },
        });
        // Taking the path from the property's Name keeps it in step with the property if the
        // property is renamed, and Source = this makes the binding read the view rather than the
        // DataContext.
        menu.Items.Add(new MenuItem
        {
            Header = "Add all",
            [!MenuItem.CommandProperty] = new Binding(AddAllCommandProperty.Name) { Source = this },
        });
        menu.Items.Add(new Separator());

        menu.Items.Add(CreateCommandItem("Show in Explorer", "ShowInExplorerCommand"));
        menu.Items.Add(CreateCommandItem("Properties", "ShowPropertiesCommand", AppShortcuts.ShowProperties));
        menu.Items.Add(CreateCommandItem("Cut", "CutCommand", AppShortcuts.FileListCut));
        menu.Items.Add(CreateCommandItem("Copy", "CopyCommand", AppShortcuts.FileListCopy));
        menu.Items.Add(CreateCommandItem("Paste", "PasteCommand", AppShortcuts.FileListPaste));
        menu.Items.Add(CreateCommandItem("Copy path", "CopyPathCommand"));
        menu.Items.Add(CreateCommandItem("Delete", "DeleteCommand", AppShortcuts.FileListDelete));
        menu.Items.Add(new Separator());

        var viewModeMenu = new MenuItem { Header = "File List type" };
        viewModeMenu.Items.Add(CreateViewModeItem("Large icons", FileListViewMode.LargeIcons, AppShortcuts.ViewLargeIcons, "IsLargeIconsView"));
        viewModeMenu.Items.Add(CreateViewModeItem("Small icons", FileListViewMode.SmallIcons, AppShortcuts.ViewSmallIcons, "IsSmallIconsView"));
        viewModeMenu.Items.Add(CreateViewModeItem("Report", FileListViewMode.Report, AppShortcuts.ViewReport, "IsReportView"));
        viewModeMenu.Items.Add(CreateViewModeItem("List", FileListViewMode.List, AppShortcuts.ViewList, "IsListView"));
        viewModeMenu.Items.Add(CreateViewModeItem("Tiles", FileListViewMode.Tiles, AppShortcuts.ViewTiles, "IsTilesView"));
        viewModeMenu.Items.Add(CreateViewModeItem("Thumbnails", FileListViewMode.Thumbnails, AppShortcuts.ViewThumbnails, "IsThumbnailsView"));
        menu.Items.Add(viewModeMenu);
        menu.Items.Add(new Separator());

        menu.Items.Add(CreateCommandItem("Refresh", "RefreshCommand"));
        menu.Items.Add(CreateCommandItem("Go up", "GoUpCommand"));

        return menu;
    }

    /// <summary>
    /// When gesture is null, InputGesture stays at its default, so items such as Open or Refresh
    /// show no shortcut text.
    /// </summary>
    private static MenuItem CreateCommandItem(string header, string commandPath, KeyGesture? gesture = null)
    {
        var item = new MenuItem
        {
            Header = header,
            [!MenuItem.CommandProperty] = new Binding(commandPath),
        };
        if (gesture != null)
        {
            item.InputGesture = gesture;
        }
        return item;
    }

    /// <summary>
    /// Binding IsChecked OneWay means clicking never writes the check state back. The check mark
    /// changes only when the flag named by isCheckedPath changes on the DataContext.
    /// </summary>
    private static MenuItem CreateViewModeItem(string header, FileListViewMode mode, KeyGesture gesture, string isCheckedPath)
    {
        return new MenuItem
        {
            Header = header,
            [!MenuItem.CommandProperty] = new Binding("SetViewModeCommand"),
            CommandParameter = mode,
            InputGesture = gesture,
            ToggleType = MenuItemToggleType.Radio,
            [!MenuItem.IsCheckedProperty] = new Binding(isCheckedPath) { Mode = BindingMode.OneWay },
        };
    }
}
