/*
 * Keeps the file list's items panel and item size in step with the view model's view mode and the
 * control's width. The constructor hooks size changes and tunneling text input, and moves the view
 * model's PropertyChanged subscription to each new DataContext. A ViewMode change swaps the panel
 * template: the wrap panel for Large, the default panel for other modes. Both a ViewMode change
 * and a resize post UpdateItemSize to the UI dispatcher, which writes new item sizes back to the
 * view model.
 */
using System;
using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Zenterel.App.Ui.ViewModels.FileList;

namespace Zenterel.App.Ui.Views.FileList;

public partial class FileListView : UserControl
{
    public FileListView()
    {
        InitializeComponent();

        SizeChanged += OnSizeChanged;
        // Tunnel routing lets this control see text input before the child element that would
        // otherwise receive it.
        AddHandler(InputElement.TextInputEvent, OnTextInput, RoutingStrategies.Tunnel);

        DataContextChanged += (_, _) =>
        {
            // Unsubscribing from the previous view model stops it from calling into this view
            // after the DataContext is replaced.
            if (_subscribedViewModel != null)
                _subscribedViewModel.PropertyChanged -= OnViewModelPropertyChanged;

            // This is null when the new DataContext is not a FileListViewModel, so the next change
            // skips the unsubscribe.
            _subscribedViewModel = DataContext as FileListViewModel;

            if (DataContext is FileListViewModel vm)
            {
                vm.PropertyChanged += OnViewModelPropertyChanged;
            }
        };
    }

    private FileListViewModel? _subscribedViewModel;

    private FileListViewModel? ViewModel => DataContext as FileListViewModel;

    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(FileListViewModel.ViewMode))
            return;

        FlListBox!.ItemsPanel = ViewModel?.ViewMode == FileListViewMode.Large
            ? VirtualizingWrapPanelTemplate
            : DefaultItemsPanel;

        PostUpdateItemSize();
    }

    private void OnSizeChanged(object? sender, SizeChangedEventArgs e)
    {
        PostUpdateItemSize();
    }

    private void PostUpdateItemSize()
    {
        // Posting defers the resize to a later dispatcher turn at Input priority instead of
        // running it inside the event.
        Avalonia.Threading.Dispatcher.UIThread.Post(
            UpdateItemSize,
            Avalonia.Threading.DispatcherPriority.Input);
    }

    private void UpdateItemSize()
    {
        if (ViewModel is not { SupportsTileResize: true } vm)
            return;

        double listWidth = Bounds.Width;
        if (listWidth <= 0)
            return;

        var mode = vm.ViewMode;

        if (mode == FileListViewMode.Large)
        {
            const double hPadding = 4;
            const double vPadding = 8;

            double itemWidth = vm.IconSize + hPadding;
            double itemHeight = vm.IconSize + vPadding;

            // An icon wider than the list is shrunk to fit, with a floor of 16. For example,
            // IconSize 200 with width 150 gives 204 at first, then width 146 and height 154.
            if (itemWidth >= listWidth)
            {
                itemWidth = Math.Max(listWidth - hPadding, 16);
                itemHeight = itemWidth + vPadding;
            }

            double targetWidth = Math.Round(itemWidth);
            double targetHeight = Math.Round(itemHeight);

            // The half-pixel tolerance skips writes when the rounded size has not really changed,
            // so no extra property notifications are raised.
            if (Math.Abs(vm.CurrentItemWidth - targetWidth) > 0.5 ||
                Math.Abs(vm.CurrentItemHeight - targetHeight) > 0.5)
            {
                vm.CurrentItemWidth = targetWidth;
                vm.CurrentItemHeight = targetHeight;
            }
        }
        else
        {
            double padding = mode switch
            {
                FileListViewMode.Medium => 8,
                FileListViewMode.Small => 4,
                _ => 12
            };

            double itemWidth = vm.TileSize + padding;
            // A non-positive tile size would give a zero or negative divisor below, so the update
            // is skipped.
            if (itemWidth <= 0)
                return;

            // Tiles are stretched so whole columns fill the row. For example, Medium TileSize 100
            // plus padding 8 gives 108, and width 500 gives 4 columns of width 125.
            int columns = Math.Max(1, (int)Math.Floor(listWidth / itemWidth));
            double targetWidth = Math.Floor(listWidth / columns);

            if (Math.Abs(vm.CurrentItemWidth - targetWidth) > 0.5)
                vm.CurrentItemWidth = targetWidth;
        }
    }
}
