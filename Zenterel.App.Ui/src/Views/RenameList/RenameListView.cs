/*
 * Builds the Rename List pane in code: a command strip, a colour legend bound to the view model's
 * visibility flag, and a DataGrid whose columns are rebuilt from the view model's visible-column
 * list and sort state. When the DataContext changes, the view unsubscribes from the old view
 * model, subscribes to the new one, hands it the dialog callbacks and rebuilds the columns, and
 * later VisibleColumns or SortStates notifications rebuild them again. Header clicks are
 * intercepted and passed to the view model's SortByColumn, with Shift taken from the last pointer
 * press. Tunnelling pointer handlers remember a left press on a row and turn a later qualifying
 * move into an in-process drag of that row's full path.
 */
using System.ComponentModel;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Automation;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.VisualTree;
using Zenterel.App.Ui.ViewModels.About;
using Zenterel.App.Ui.ViewModels.RenameList;
using Zenterel.App.Ui.Views.About;
using Zenterel.App.Ui.Views.GridColumnSizing;
using Zenterel.Engine.Config;
using Zenterel.Models.RenameList;

namespace Zenterel.App.Ui.Views.RenameList;

/// <summary>
/// The Rename List pane (built in code; DataContext is a <see cref="RenameListViewModel"/>): a command strip with GO,
/// the legend, and a DataGrid with the state, original and new names, folder, the chosen metadata columns and the
/// message. Header clicks sort (Shift adds a key); editable Preview metadata cells take overrides; a row dragged out
/// carries a <see cref="RenameListSampleDragPayload"/>. The view supplies the view model's dialog hooks.
/// </summary>
public sealed class RenameListView : UserControl
{
    /// <summary>
    /// Row backgrounds and legend swatches both index this dictionary directly, so every state a
    /// row or legend entry can carry needs an entry here or the lookup throws.
    /// </summary>
    private static readonly IReadOnlyDictionary<RenameListRowState, IBrush> s_stateBrushes = new Dictionary<RenameListRowState, IBrush>
    {
        [RenameListRowState.Unchanged] = Brushes.Transparent,
        [RenameListRowState.Changed] = new SolidColorBrush(Color.FromArgb(0x40, 0x3A, 0x8F, 0xE0)),
        [RenameListRowState.Success] = new SolidColorBrush(Color.FromArgb(0x40, 0x3C, 0xB0, 0x4A)),
        [RenameListRowState.Conflict] = new SolidColorBrush(Color.FromArgb(0x50, 0xE8, 0xA0, 0x20)),
        [RenameListRowState.Error] = new SolidColorBrush(Color.FromArgb(0x50, 0xE0, 0x40, 0x40)),
    };

    /// <summary>
    /// Used by the per-row Background binding so a row's colour follows its State as the view model
    /// changes it.
    /// </summary>
    private static readonly IValueConverter s_stateToBrush =
        new FuncValueConverter<RenameListRowState, IBrush>(state => s_stateBrushes[state]);

    private readonly DataGrid _grid;
    /// <summary>
    /// The view model currently subscribed to; kept so the handler can be detached when the
    /// DataContext changes.
    /// </summary>
    private RenameListViewModel? _viewModel;
    /// <summary>
    /// Holds the left press on a row from the press handler until the move handler takes it, and is
    /// cleared on release.
    /// </summary>
    private readonly PendingDrag _drag;

    public RenameListView()
    {
        // The font setting is read once here for the grid; _MeasuredWidth reads the same setting
        // again each time it measures a header.
        GridColumnTextFontContext font = GridColumnTextFontContext.ForRenameList(ConfigStore.Options.UseFixedWidthFont);
        _grid = new DataGrid
        {
            SelectionMode = DataGridSelectionMode.Extended,
            CanUserSortColumns = true,
            CanUserReorderColumns = true,
            CanUserResizeColumns = true,
            RowHeight = 26,
            FontSize = font.FontSize,
            FontFamily = font.FontFamily,
            GridLinesVisibility = DataGridGridLinesVisibility.Vertical,
            [AutomationProperties.AutomationIdProperty] = "ui.rename-list",
        };
        _drag = new PendingDrag(_grid, 8);
        _grid.Bind(DataGrid.ItemsSourceProperty, new ReflectionBinding(nameof(RenameListViewModel.Items)));
        // TwoWay so selecting in the grid updates the view model and setting SelectedItem in the
        // view model moves the grid selection.
        _grid.Bind(DataGrid.SelectedItemProperty, new ReflectionBinding(nameof(RenameListViewModel.SelectedItem)) { Mode = BindingMode.TwoWay });
        _grid.Sorting += _OnSorting;
        // The binding is made on every LoadingRow and resolves against the row's DataContext, so a
        // row reused for another item takes that item's colour.
        _grid.LoadingRow += (_, e) => e.Row.Bind(BackgroundProperty, new ReflectionBinding(nameof(RenameListRowViewModel.State)) { Converter = s_stateToBrush });
        _grid.SelectionChanged += (_, _) =>
        {
            if (_viewModel is not null)
            {
                // The view model receives a fresh array on each change, not the grid's live
                // collection.
                _viewModel.SelectedItems = [.. _grid.SelectedItems.OfType<RenameListRowViewModel>()];
            }
        };
        // Tunnel plus handledEventsToo lets the view see presses before the grid's cells mark them
        // handled, so modifiers and drag starts are still recorded.
        _grid.AddHandler(PointerPressedEvent, _OnGridPointerPressed, RoutingStrategies.Tunnel, handledEventsToo: true);
        _grid.AddHandler(PointerMovedEvent, _OnGridPointerMoved, RoutingStrategies.Tunnel, handledEventsToo: true);
        // Releasing the button drops the pending press, so a move after release never starts a
        // drag.
        _grid.AddHandler(PointerReleasedEvent, (_, _) => _drag.Press = null, RoutingStrategies.Tunnel, handledEventsToo: true);

        var commands = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 4, Margin = new Thickness(4, 2) };
        // Each button binds its Command by property name against the DataContext, so they work
        // only once a view model is set.
        commands.Children.Add(_CommandButton("GO", nameof(RenameListViewModel.GoCommand), "Rename the files as the New Name column shows", "ui.rename-list-go"));
        commands.Children.Add(_CommandButton("Undo", nameof(RenameListViewModel.UndoLastCommitCommand), "Put back what the last GO did", "ui.rename-list-undo"));
        commands.Children.Add(_CommandButton("Remove", nameof(RenameListViewModel.RemoveSelectedCommand), "Remove the selected rows (Delete)", "ui.rename-list-remove"));
        commands.Children.Add(_CommandButton("Clear", nameof(RenameListViewModel.ClearCommand), "Remove every row", "ui.rename-list-clear"));
        commands.Children.Add(_CommandButton("Refresh", nameof(RenameListViewModel.RefreshOriginalsCommand), "Read the originals again from disk", "ui.rename-list-refresh"));
        var columnsButton = new Button { Content = "Columns…", [ToolTip.TipProperty] = "Choose the metadata columns" };
        // Columns is not a command: it opens the chooser dialog and applies the result itself.
        columnsButton.Click += async (_, _) => await _ChooseColumnsAsync().ConfigureAwait(true);
        commands.Children.Add(columnsButton);
        commands.Children.Add(_CommandButton("Legend", nameof(RenameListViewModel.ToggleLegendCommand), "Show what the row colours mean", "ui.rename-list-legend-toggle"));

        var legend = new WrapPanel { Margin = new Thickness(6, 2) };
        // The legend is built once from the static entries and uses the same brushes as the rows,
        // so swatches match row colours.
        foreach (RenameListLegendEntry entry in RenameListViewModel.Legend)
        {
            legend.Children.Add(new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0, 0, 12, 0),
                Spacing = 4,
                [ToolTip.TipProperty] = entry.Tip,
                Children =
                {
                    new Border { Width = 14, Height = 14, Background = s_stateBrushes[entry.State], BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1) },
                    new TextBlock { Text = entry.Label, VerticalAlignment = VerticalAlignment.Center },
                },
            });
        }

        legend.Bind(IsVisibleProperty, new ReflectionBinding(nameof(RenameListViewModel.IsLegendVisible)));

        var top = new StackPanel { Children = { commands, legend } };
        DockPanel.SetDock(top, Dock.Top);
        // The top strip is docked first; the grid, as the last child, fills the remaining space.
        Content = new DockPanel { Children = { top, _grid } };
        KeyDown += (_, e) =>
        {
            // Delete is handled at the view level and only when the remove command can run, so
            // otherwise the key continues to other handlers.
            if (e.Key == Key.Delete && _viewModel?.RemoveSelectedCommand.CanExecute(null) == true)
            {
                _viewModel.RemoveSelectedCommand.Execute(null);
                e.Handled = true;
            }
        };
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        // Detaching first stops a previous view model's notifications from rebuilding this grid.
        if (_viewModel is not null)
        {
            _viewModel.PropertyChanged -= _OnViewModelPropertyChanged;
        }

        _viewModel = DataContext as RenameListViewModel;
        if (_viewModel is not null)
        {
            _viewModel.PropertyChanged += _OnViewModelPropertyChanged;
            // The view model calls these hooks to show dialogs owned by this view's window.
            _viewModel.ShowFreeGoCapAsync = _ShowFreeGoCapAsync;
            _viewModel.ShowProgressDialog = _ShowProgressDialog;
        }

        // Runs even when the new DataContext is not a RenameListViewModel, which leaves the grid
        // with no columns.
        _BuildColumns();
    }

    private void _OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only column-set and sort changes affect the columns; header text carries the sort
        // markers, so a sort change needs a rebuild too.
        if (e.PropertyName is nameof(RenameListViewModel.VisibleColumns) or nameof(RenameListViewModel.SortStates))
        {
            _BuildColumns();
        }
    }

    private static Button _CommandButton(string text, string command, string tip, string automationId)
    {
        var button = new Button { Content = text, [ToolTip.TipProperty] = tip, [AutomationProperties.AutomationIdProperty] = automationId };
        button.Bind(Button.CommandProperty, new ReflectionBinding(command));
        return button;
    }

    /// <summary>
    /// Clears and re-adds every column in a fixed order: Name, New Name, the visible metadata
    /// columns in their list order, Folder, then Message.
    /// </summary>
    private void _BuildColumns()
    {
        _grid.Columns.Clear();
        if (_viewModel is null)
        {
            return;
        }

        RenameListColumnSortStates sort = _viewModel.SortStates;
        _grid.Columns.Add(_TextColumn("Name", RenameListViewModel.OriginalNameKey, nameof(RenameListRowViewModel.OriginalName), sort, readOnly: true));
        _grid.Columns.Add(_TextColumn("New Name", RenameListViewModel.NewNameKey, nameof(RenameListRowViewModel.NewName), sort, readOnly: true));
        foreach (RenameListVisibleColumn column in _viewModel.VisibleColumns)
        {
            // A saved column whose key the catalog no longer knows is skipped instead of failing.
            if (!RenameListFieldCatalog.TryGetField(column.Key, out RenameListField field))
            {
                continue;
            }

            // For example group "G", display name "Size" on a preview key gives "G Size (new)", or
            // "Size (new)" when group names are off.
            string name = (ConfigStore.Options.ShowGroupNamesInHeaders ? field.GroupId + " " : "") + field.DisplayName + (column.Key.IsPreview ? " (new)" : "");
            // The path "[id]" binds through the row's indexer; the cell is editable only for a
            // preview column whose field can be written and has a write target, and the width
            // falls back from the saved width to the field default.
            DataGridTextColumn gridColumn = _TextColumn(name, column.Key, $"[{RenameListRowViewModel.ColumnId(column.Key)}]", sort,
                readOnly: !(column.Key.IsPreview && field.IsWriteSupported && field.WriteTarget is not null), column.Width ?? field.DefaultWidth);
            _grid.Columns.Add(gridColumn);
        }

        _grid.Columns.Add(_TextColumn("Folder", RenameListViewModel.FolderKey, nameof(RenameListRowViewModel.Folder), sort, readOnly: true));
        // The Message column has no Tag, so even a sorting event for it would be ignored in
        // _OnSorting.
        _grid.Columns.Add(new DataGridTextColumn
        {
            Header = "Message",
            Binding = new ReflectionBinding(nameof(RenameListRowViewModel.Message)),
            IsReadOnly = true,
            CanUserSort = false,
        });
    }

    /// <summary>
    /// Tag carries the field key that _OnSorting reads back; with no width given, the column is
    /// sized from the decorated header text.
    /// </summary>
    private static DataGridTextColumn _TextColumn(string header, RenameListFieldKey key, string path, RenameListColumnSortStates sort, bool readOnly, double? width = null)
    {
        RenameListColumnSortState state = sort[key];
        // An active sort key shows its priority and direction glyph after the header, such as
        // "Name 2" followed by the glyph, so headers change whenever sorting does.
        string text = state.IsActive ? $"{header} {state.Priority}{state.DirectionGlyph}" : header;
        return new DataGridTextColumn
        {
            Header = text,
            Tag = key,
            Binding = new ReflectionBinding(path) { Mode = readOnly ? BindingMode.OneWay : BindingMode.TwoWay },
            IsReadOnly = readOnly,
            Width = new DataGridLength(width ?? _MeasuredWidth(text)),
        };
    }

    /// <summary>A column wide enough for its header (and a name of ~24 characters) in the grid's font.</summary>
    private static double _MeasuredWidth(string header)
    {
        GridColumnTextFontContext font = GridColumnTextFontContext.ForRenameList(ConfigStore.Options.UseFixedWidthFont);
        // Short headers are padded with 'm' to 24 characters: "Folder" (6) becomes "Folder" plus
        // 18 m's, while a 30-character header is measured as it is.
        string sample = header.Length > 24 ? header : header + new string('m', 24 - header.Length);
        var formatted = new FormattedText(sample, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(font.FontFamily), font.FontSize, null);
        // The measured width is rounded up and 24 more units are added as room beyond the text.
        return Math.Ceiling(formatted.Width) + 24;
    }

    private void _OnSorting(object? sender, DataGridColumnEventArgs e)
    {
        // Marking the event handled stops the grid's built-in sort; the view model sorts the items
        // and its SortStates change rebuilds the headers.
        e.Handled = true;
        if (_viewModel is not null && e.Column.Tag is RenameListFieldKey key)
        {
            // The sorting event carries only the column, so Shift comes from the most recent
            // pointer press on the grid.
            bool addToSort = (_lastModifiers & KeyModifiers.Shift) != 0;
            _viewModel.SortByColumn(key, addToSort);
        }
    }

    private KeyModifiers _lastModifiers;

    private void _OnGridPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        _lastModifiers = e.KeyModifiers;
        // A press is kept only for the left button and only when its source lies inside a row, so
        // header and scrollbar presses never start a drag.
        _drag.Press = e.GetCurrentPoint(_grid).Properties.IsLeftButtonPressed && (e.Source as Control)?.FindAncestorOfType<DataGridRow>() is not null ? e : null;
    }

    /// <summary>Dragging a row a few pixels starts a drag of its sample payload (the original full path).</summary>
    private async void _OnGridPointerMoved(object? sender, PointerEventArgs e)
    {
        // Nothing happens until the pending drag hands back the stored press; it is then no longer
        // pending, so one press starts at most one drag.
        if (_drag.TakeIfMoved(e) is not { } pressed)
        {
            return;
        }

        // The row comes from the original press source, not the current pointer position, so the
        // pressed row is the one dragged.
        if ((pressed.Source as Control)?.FindAncestorOfType<DataGridRow>()?.DataContext is RenameListRowViewModel row)
        {
            // The payload uses an in-process format, so only drop targets in this process can read
            // the path.
            await DragDrop.DoDragDropAsync(pressed, new RenameListSampleDragPayload(row.FullPath).ToDataTransfer(), DragDropEffects.Copy).ConfigureAwait(true);
        }
    }

    private async Task<FreeGoCapChoice> _ShowFreeGoCapAsync()
    {
        // Without an owning Window no dialog is shown and the choice is Dismiss.
        if (TopLevel.GetTopLevel(this) is not Window owner)
        {
            return FreeGoCapChoice.Dismiss;
        }

        var dialog = new FreeGoCapDialog();
        await dialog.ShowDialog(owner).ConfigureAwait(true);
        return dialog.Choice;
    }

    private void _ShowProgressDialog(RenameListProgressViewModel progress)
    {
        if (TopLevel.GetTopLevel(this) is not Window owner)
        {
            return;
        }

        // The dialog closes itself when the progress model raises Finished.
        var dialog = new RenameListProgressDialog(progress);
        progress.Finished += (_, _) => dialog.Close();
        // ShowDialog is started without awaiting, so this method returns at once and the caller
        // goes on while the dialog is open.
        _ = dialog.ShowDialog(owner);
    }

    private async Task _ChooseColumnsAsync()
    {
        if (_viewModel is null || TopLevel.GetTopLevel(this) is not Window owner)
        {
            return;
        }

        RenameListColumnChooserViewModel chooser = _viewModel.CreateColumnChooser();
        // Columns are applied only when the dialog returns true; Cancel or closing the window
        // leaves them unchanged.
        if (await new RenameListColumnChooserDialog(chooser).ShowDialog<bool?>(owner).ConfigureAwait(true) == true)
        {
            _viewModel.ApplyColumns(chooser.Result);
        }
    }
}
