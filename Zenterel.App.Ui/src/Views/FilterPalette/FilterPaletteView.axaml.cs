using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Zenterel.App.Ui.ViewModels.FilterPalette;

namespace Zenterel.App.Ui.Views.FilterPalette;

/// <summary>The Filter Palette pane (DataContext: FilterPaletteViewModel): double-click adds, dragging carries the filter to the chain.</summary>
public partial class FilterPaletteView : UserControl
{
    /// <summary>The drag format that carries a <see cref="FilterPaletteEntry"/> (the Filter Chain accepts it).</summary>
    public static readonly DataFormat<FilterPaletteEntry> EntryFormat =
        DataFormat.CreateInProcessFormat<FilterPaletteEntry>("zenterel-filter-palette-entry");

    private readonly PendingDrag _drag;

    public FilterPaletteView()
    {
        InitializeComponent();
        _drag = new PendingDrag(this, 6);
        // The tree's selection handles the press, so the drag start listens to handled presses too.
        PaletteTree.AddHandler(PointerPressedEvent, _OnPalettePointerPressed, RoutingStrategies.Tunnel, handledEventsToo: true);
    }

    private void _OnPaletteDoubleTapped(object? sender, TappedEventArgs e)
    {
        if (DataContext is FilterPaletteViewModel vm && _EntryAt(e.Source) is { } entry)
        {
            vm.Add(entry);
        }
    }

    private void _OnPalettePointerPressed(object? sender, PointerPressedEventArgs e) =>
        _drag.Press = e.GetCurrentPoint(this).Properties.IsLeftButtonPressed && _EntryAt(e.Source) is not null ? e : null;

    private async void _OnPalettePointerMoved(object? sender, PointerEventArgs e)
    {
        if (_drag.TakeIfMoved(e) is not { } press || _EntryAt(press.Source) is not { } entry)
        {
            return;
        }

        var data = new DataTransfer();
        data.Add(DataTransferItem.Create(EntryFormat, entry));
        await DragDrop.DoDragDropAsync(press, data, DragDropEffects.Copy);
    }

    private static FilterPaletteEntry? _EntryAt(object? source) =>
        (source as Control)?.FindAncestorOfType<TreeViewItem>(includeSelf: true)?.DataContext as FilterPaletteEntry;
}
