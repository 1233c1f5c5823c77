/*
 * Lays items out in a grid of fixed-size cells, filled left to right and then row by row, and
 * creates containers only for the rows that overlap the effective viewport. Each viewport change
 * triggers a new measure. Measure recycles containers that are out of range and realizes the ones
 * in range. Arrange then places every realized container with GetItemRect. Keyboard navigation and
 * ScrollIntoView use the same index-to-cell arithmetic. Any change to the collection drops all
 * containers, because the indexes they are keyed by no longer hold.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;

namespace Zenterel.App.Ui.Views.FileList;

public class VirtualizingWrapPanel : VirtualizingPanel
{
    public static readonly StyledProperty<double> ItemWidthProperty =
        AvaloniaProperty.Register<VirtualizingWrapPanel, double>(nameof(ItemWidth), 120);

    public static readonly StyledProperty<double> ItemHeightProperty =
        AvaloniaProperty.Register<VirtualizingWrapPanel, double>(nameof(ItemHeight), 120);

    /// <summary>
    /// Maps each item index to its live container. Every lookup, recycle and arrange goes through
    /// this map.
    /// </summary>
    private readonly Dictionary<int, Control> realizedChildren = new();
    /// <summary>
    /// Holds items that are themselves controls and were used as their own containers, so recycling
    /// does not clear them through the generator.
    /// </summary>
    private readonly HashSet<Control> ownContainers = new();
    private Rect viewport;

    public double ItemWidth
    {
        get => GetValue(ItemWidthProperty);
        set => SetValue(ItemWidthProperty, value);
    }

    public double ItemHeight
    {
        get => GetValue(ItemHeightProperty);
        set => SetValue(ItemHeightProperty, value);
    }

    static VirtualizingWrapPanel()
    {
        AffectsMeasure<VirtualizingWrapPanel>(ItemWidthProperty, ItemHeightProperty);
        AffectsArrange<VirtualizingWrapPanel>(ItemWidthProperty, ItemHeightProperty);
    }

    public VirtualizingWrapPanel()
    {
        EffectiveViewportChanged += OnEffectiveViewportChanged;
    }

    private void OnEffectiveViewportChanged(object? sender, EffectiveViewportChangedEventArgs e)
    {
        if (viewport == e.EffectiveViewport)
            return;

        viewport = e.EffectiveViewport;
        InvalidateMeasure();
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        // Non-positive sizes are clamped to 1 so that the divisions by item width and height below
        // never divide by zero.
        double itemWidth = ItemWidth > 0 ? ItemWidth : 1;
        double itemHeight = ItemHeight > 0 ? ItemHeight : 1;

        var itemSize = new Size(itemWidth, itemHeight);
        int itemsCount = Items.Count;
        int columns = GetColumns(availableSize.Width, itemWidth, itemsCount);

        // Example: viewport top 250, bottom 610, item height 120 and 4 columns give rows 2 to 6
        // and the index range 8 up to, but not including, 24, capped at the item count.
        long firstRow = (long)Math.Floor(Math.Max(0, viewport.Top) / itemHeight);
        long lastRow = (long)Math.Ceiling(Math.Max(0, viewport.Bottom) / itemHeight);
        int firstIndex = (int)Math.Min(itemsCount, firstRow * columns);
        int lastIndex = (int)Math.Min(itemsCount, lastRow * columns);

        // The keys are copied first because RecycleChild removes entries from the map while it is
        // being walked.
        foreach (int index in realizedChildren.Keys.ToList())
        {
            if (index < firstIndex || index >= lastIndex)
                RecycleChild(index);
        }

        if (ItemContainerGenerator is not null)
        {
            for (int index = firstIndex; index < lastIndex; index++)
            {
                RealizeChild(index).Measure(itemSize);
            }
        }

        // Ceiling division, so 10 items in 4 columns give 3 rows. The returned height covers every
        // item, which keeps the scroll extent correct even though only visible rows are realized.
        int rows = (itemsCount + columns - 1) / columns;
        double width = double.IsInfinity(availableSize.Width) ? columns * itemWidth : availableSize.Width;
        return new Size(width, rows * itemHeight);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        double itemWidth = ItemWidth > 0 ? ItemWidth : 1;
        double itemHeight = ItemHeight > 0 ? ItemHeight : 1;

        int columns = GetColumns(finalSize.Width, itemWidth, Items.Count);

        foreach (var pair in realizedChildren)
        {
            pair.Value.Arrange(GetItemRect(pair.Key, columns, itemWidth, itemHeight));
        }

        return finalSize;
    }

    protected override void OnItemsChanged(IReadOnlyList<object?> items, NotifyCollectionChangedEventArgs e)
    {
        base.OnItemsChanged(items, e);

        // Inserts and removes shift indexes, so every container is recycled and the next measure
        // realizes the visible range again.
        foreach (int index in realizedChildren.Keys.ToList())
        {
            RecycleChild(index);
        }

        InvalidateMeasure();
    }

    /// <summary>
    /// The target container is measured and arranged directly, even outside the viewport. It stays
    /// in the map until a later measure finds it out of range.
    /// </summary>
    protected override Control? ScrollIntoView(int index)
    {
        if (index < 0 || index >= Items.Count || ItemContainerGenerator is null)
            return null;

        double itemWidth = ItemWidth > 0 ? ItemWidth : 1;
        double itemHeight = ItemHeight > 0 ? ItemHeight : 1;

        int columns = GetColumns(Bounds.Width, itemWidth, Items.Count);
        var rect = GetItemRect(index, columns, itemWidth, itemHeight);

        var child = RealizeChild(index);
        child.Measure(rect.Size);
        child.Arrange(rect);
        child.BringIntoView();
        return child;
    }

    protected override Control? ContainerFromIndex(int index)
    {
        return realizedChildren.TryGetValue(index, out var child) ? child : null;
    }

    protected override int IndexFromContainer(Control container)
    {
        foreach (var pair in realizedChildren)
        {
            if (ReferenceEquals(pair.Value, container))
                return pair.Key;
        }

        return -1;
    }

    protected override IEnumerable<Control>? GetRealizedContainers()
    {
        return realizedChildren.OrderBy(pair => pair.Key).Select(pair => pair.Value);
    }

    protected override IInputElement? GetControl(NavigationDirection direction, IInputElement? from, bool wrap)
    {
        int count = Items.Count;
        if (count == 0)
            return null;

        double itemWidth = ItemWidth > 0 ? ItemWidth : 1;
        int columns = GetColumns(Bounds.Width, itemWidth, count);
        // If the starting element is not a realized container, the index is -1, so Right or Next
        // moves to item 0.
        int fromIndex = from is Control control ? IndexFromContainer(control) : -1;

        int toIndex = direction switch
        {
            NavigationDirection.First => 0,
            NavigationDirection.Last => count - 1,
            NavigationDirection.Left or NavigationDirection.Previous => fromIndex - 1,
            NavigationDirection.Right or NavigationDirection.Next => fromIndex + 1,
            NavigationDirection.Up => fromIndex - columns,
            NavigationDirection.Down => fromIndex + columns,
            _ => -1
        };

        if (toIndex < 0 || toIndex >= count)
        {
            if (!wrap)
                return null;

            // Wraps out-of-range targets in both directions. With 10 items, -3 becomes 7 and 12
            // becomes 2.
            toIndex = (toIndex % count + count) % count;
        }

        return ScrollIntoView(toIndex);
    }

    private Control RealizeChild(int index)
    {
        if (realizedChildren.TryGetValue(index, out var existing))
            return existing;

        var generator = ItemContainerGenerator!;
        var item = Items[index];

        Control child;
        // An item that is already a control and needs no container is added as its own container.
        if (!generator.NeedsContainer(item, index, out var recycleKey) && item is Control ownContainer)
        {
            child = ownContainer;
            ownContainers.Add(child);
        }
        else
        {
            child = generator.CreateContainer(item, index, recycleKey);
        }

        // The generator steps run in this order: prepare, then add as a child, then notify that
        // the container is prepared.
        generator.PrepareItemContainer(child, item, index);
        AddInternalChild(child);
        generator.ItemContainerPrepared(child, item, index);

        realizedChildren[index] = child;
        return child;
    }

    private void RecycleChild(int index)
    {
        var child = realizedChildren[index];
        realizedChildren.Remove(index);

        // Remove both tests and clears membership in the set. Only generator-made containers are
        // cleared.
        if (!ownContainers.Remove(child))
            ItemContainerGenerator?.ClearItemContainer(child);

        RemoveInternalChild(child);
    }

    private static int GetColumns(double width, double itemWidth, int itemsCount)
    {
        // An unbounded width puts every item in one row, with a minimum of 1 column even when the
        // list is empty.
        if (double.IsInfinity(width) || double.IsNaN(width))
            return Math.Max(1, itemsCount);

        return Math.Max(1, (int)Math.Floor(width / itemWidth));
    }

    private static Rect GetItemRect(int index, int columns, double itemWidth, double itemHeight)
    {
        // Example: index 9 with 4 columns falls at row 2, column 1. With 120-pixel cells that is
        // the rectangle at (120, 240).
        int row = index / columns;
        int column = index % columns;
        return new Rect(column * itemWidth, row * itemHeight, itemWidth, itemHeight);
    }
}
