using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.VisualTree;
using Zenterel.App.Ui.ViewModels.FilterPalette;

namespace Zenterel.App.Ui.Views.FilterPalette;

/// <summary>The Filter Palette pane (DataContext: FilterPaletteViewModel): double-click adds, dragging carries the filter to the chain.</summary>
public partial class FilterPaletteView : UserControl
{
    /// <summary>The drag format that carries a <see cref="FilterPaletteEntry"/> (the Filter Chain accepts it).</summary>
    public static readonly DataFormat<FilterPaletteEntry> EntryFormat =
        DataFormat.CreateInProcessFormat<FilterPaletteEntry>("zenterel-filter-palette-entry");

    private PointerPressedEventArgs? _press;

    public FilterPaletteView()
    {
        InitializeComponent();
    }

    private void _OnPaletteDoubleTapped(object? sender, TappedEventArgs e)
    {
        if (DataContext is FilterPaletteViewModel vm && _EntryAt(e.Source) is { } entry)
        {
            vm.Add(entry);
        }
    }

    private void _OnPalettePointerPressed(object? sender, PointerPressedEventArgs e) =>
        _press = e.GetCurrentPoint(this).Properties.IsLeftButtonPressed && _EntryAt(e.Source) is not null ? e : null;

    private async void _OnPalettePointerMoved(object? sender, PointerEventArgs e)
    {
        if (_press is null || _EntryAt(_press.Source) is not { } entry
            || !e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
        {
            return;
        }

        var start = _press.GetPosition(this);
        var now = e.GetPosition(this);
        if (Math.Abs(now.X - start.X) + Math.Abs(now.Y - start.Y) < 6)
        {
            return;
        }

        PointerPressedEventArgs press = _press;
        _press = null;
        var data = new DataTransfer();
        data.Add(DataTransferItem.Create(EntryFormat, entry));
        await DragDrop.DoDragDropAsync(press, data, DragDropEffects.Copy);
    }

    private static FilterPaletteEntry? _EntryAt(object? source) =>
        (source as Control)?.FindAncestorOfType<TreeViewItem>(includeSelf: true)?.DataContext as FilterPaletteEntry;
}
