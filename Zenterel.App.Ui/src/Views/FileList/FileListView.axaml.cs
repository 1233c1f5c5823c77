/*
 * Builds the File List view's visual tree in code, together with the styles that dress it.
 * BuildLayout creates the mask bar, a report DataGrid, five ListBox variants, an error panel and a
 * busy panel. It binds each one by path to the data context, wires shared input handlers, and
 * registers the named controls in one NameScope that is attached and completed only after the tree
 * is built. All six entry views bind to the same Entries collection and overlap in one Panel, and
 * boolean bindings such as IsReportView decide which one shows. AddFileListStyles reads fixed
 * values once through FindStaticResource and theme brushes live through DynamicResource, so the
 * Resources dictionary must be filled before the styles are built.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Zenterel.App.Ui.ViewModels.FileList;
using Zenterel.App.Ui.Views.MaskListView;

namespace Zenterel.App.Ui.Views.FileList;

public partial class FileListView : UserControl {
  /// <summary>
  /// Builds the tree in a fixed order: resources, styles, controls, layout, then the name scope.
  /// Any new named control needs both a Name and a Register call, and the Register call must come
  /// before Complete at the end.
  /// </summary>
  private void BuildLayout() {
    // The scope collects each named control as it is created; it becomes this control's scope only
    // at the end, after Content is set.
    var nameScope = new NameScope();
    Name = "FileListRoot";
    nameScope.Register("FileListRoot", this);

    // Replaces the control's resource dictionary. This must run before AddFileListStyles and the
    // exclude-masks icon lookup, because FindStaticResource searches these resources first and
    // reads each value only once. The four opacity keys set to 1 override same-keyed resources for
    // descendants such as the grid, and the margin key is read back by the CellTextBlock style.
    Resources = new ResourceDictionary {
      ["DataGridRowSelectedBackgroundOpacity"] = 1d,
      ["DataGridRowSelectedHoveredBackgroundOpacity"] = 1d,
      ["DataGridRowSelectedUnfocusedBackgroundOpacity"] = 1d,
      ["DataGridRowSelectedHoveredUnfocusedBackgroundOpacity"] = 1d,
      ["DataGridTextColumnCellTextBlockMargin"] = new Thickness(6, 0, 6, 0),
    };
    // Adds icon templates to the same dictionary, so later key lookups made from this control can
    // find them.
    FileListIconTemplates.AddTo(Resources);

    // The styles are added before the controls exist; they apply once the controls join this
    // control's tree.
    AddFileListStyles();

    // Editable, so the user can type a new mask as well as pick one from the history.
    var maskCombo = new ComboBox {
      Name = "MaskCombo",
      IsEditable = true,
      MinWidth = 80,
      HorizontalAlignment = HorizontalAlignment.Stretch,
    };
    maskCombo.Classes.Add("mask-filter");
    // History supplies the drop-down items, while Text is two-way: typing writes MaskText back,
    // and a model change to MaskText updates the box.
    maskCombo.Bind(ItemsControl.ItemsSourceProperty, new Binding("MaskHistory"));
    maskCombo.Bind(ComboBox.TextProperty, new Binding("MaskText") { Mode = BindingMode.TwoWay });
    // The tooltip repeats the mask, so a long mask cut off by the box width can still be read.
    maskCombo.Bind(ToolTip.TipProperty, new Binding("MaskText"));
    // With the default routing, these handlers see only key and focus events that the combo box
    // itself has not already marked handled.
    maskCombo.AddHandler(KeyDownEvent, OnMaskKeyDown);
    maskCombo.AddHandler(LostFocusEvent, OnMaskLostFocus);
    AutomationProperties.SetName(maskCombo, "File List mask");
    // Automation ids give UI automation stable identifiers, independent of the visible names.
    AutomationProperties.SetAutomationId(maskCombo, "ui.file-mask");
    nameScope.Register("MaskCombo", maskCombo);

    // Items come from QuickFilters. Each one is drawn by CreateQuickFilterItem inside the panel
    // from CreateQuickFilterPanel, and the template ignores its arguments, so per-item data
    // reaches the control only through its bindings.
    var quickFilterStrip = new ItemsControl {
      Name = "QuickFilterStrip",
      VerticalAlignment = VerticalAlignment.Center,
      ItemsPanel = new FuncTemplate<Panel>(CreateQuickFilterPanel),
      ItemTemplate = new FuncDataTemplate<FileListQuickFilterItem>((_, _) => CreateQuickFilterItem()),
    };
    quickFilterStrip.Bind(ItemsControl.ItemsSourceProperty, new Binding("QuickFilters"));
    // A style on the strip itself takes precedence over the view-level tool-action style. Toggle
    // buttons inside the strip therefore lose the 6-pixel left margin that tool-action otherwise
    // gives them.
    quickFilterStrip.Styles.Add(new Style(x => x.OfType<ToggleButton>().Class("tool-action")) {
      Setters = { new Setter(Layoutable.MarginProperty, new Thickness(0)) },
    });
    nameScope.Register("QuickFilterStrip", quickFilterStrip);

    // The icon is a 24 by 24 templated control whose template is fetched once by key. If the key
    // is missing, the cast yields null and the button shows no icon.
    var excludeMasksButton = new Button {
      Margin = new Thickness(0),
      VerticalAlignment = VerticalAlignment.Center,
      Content = new TemplatedControl {
        Width = 24,
        Height = 24,
        Template = FindStaticResource("ExcludeMasksIconTemplate") as IControlTemplate,
      },
    };
    // The tool-action class gives this button the shared left margin, vertical centring and bold
    // weight set near the end of AddFileListStyles.
    excludeMasksButton.Classes.Add("tool-action");
    ToolTip.SetTip(excludeMasksButton, "Edit masks that hide matching file names from the File List");
    excludeMasksButton.AddHandler(Button.ClickEvent, OnExcludeMasksClick);
    AutomationProperties.SetName(excludeMasksButton, "Exclude masks");
    AutomationProperties.SetAutomationId(excludeMasksButton, "ui.exclude-masks");

    // Docked to the bottom, below the views. Children are added in display order: label, mask box,
    // quick filters, exclude button.
    var maskBar = new MaskBarPanel {
      Margin = new Thickness(4),
      Spacing = 6,
      ButtonSpacing = 2,
      LineSpacing = 4,
    };
    DockPanel.SetDock(maskBar, Dock.Bottom);
    maskBar.Children.Add(new TextBlock { Text = "Mask:", VerticalAlignment = VerticalAlignment.Center });
    maskBar.Children.Add(maskCombo);
    maskBar.Children.Add(quickFilterStrip);
    maskBar.Children.Add(excludeMasksButton);

    // A read-only report view with extended multi-row selection; sorting is allowed but column
    // reordering is not. RowHeight and ColumnHeaderHeight match the 20- and 22-pixel heights that
    // the file-report styles force again.
    var reportGrid = new DataGrid {
      Name = "ReportGrid",
      AutoGenerateColumns = false,
      IsReadOnly = true,
      CanUserReorderColumns = false,
      CanUserSortColumns = true,
      CanUserResizeColumns = true,
      HeadersVisibility = DataGridHeadersVisibility.Column,
      GridLinesVisibility = DataGridGridLinesVisibility.None,
      RowHeight = 20,
      ColumnHeaderHeight = 22,
      SelectionMode = DataGridSelectionMode.Extended,
      ContextMenu = CreateFileListContextMenu(),
    };
    reportGrid.Classes.Add("file-report");
    // Uses the same Entries source as every list below, so switching modes shows the same items;
    // only IsReportView decides whether this grid is visible.
    reportGrid.Bind(DataGrid.ItemsSourceProperty, new Binding("Entries"));
    reportGrid.Bind(Visual.IsVisibleProperty, new Binding("IsReportView"));
    // OnEntriesSorting receives the clicked column, whose SortMemberPath names the property to
    // order by.
    reportGrid.Sorting += OnEntriesSorting;
    reportGrid.AddHandler(LoadedEvent, OnReportGridLoaded);
    reportGrid.AddHandler(DoubleTappedEvent, OnEntriesDoubleTapped);
    // Tunnel routing lets OnEntriesKeyDown see key presses before the grid's own key handling can
    // mark them handled; the list boxes below use the default routing instead.
    reportGrid.AddHandler(KeyDownEvent, OnEntriesKeyDown, Avalonia.Interactivity.RoutingStrategies.Tunnel);
    reportGrid.AddHandler(DataGrid.SelectionChangedEvent, OnEntriesSelectionChanged);
    AutomationProperties.SetName(reportGrid, "File List");
    AutomationProperties.SetAutomationId(reportGrid, "ui.file-list");
    // Template columns carry no binding of their own, so SortMemberPath is what makes them
    // sortable. Name takes whatever width is left after the fixed 140-, 110- and 80-pixel columns.
    reportGrid.Columns.Add(new DataGridTemplateColumn {
      Header = "Name",
      Width = new DataGridLength(1, DataGridLengthUnitType.Star),
      SortMemberPath = "Name",
      CellTemplate = new FuncDataTemplate<FileListEntry>((_, _) => CreateNameCell()),
    });
    // Sorts by LastWriteTime rather than by the text the cell shows, so rows order by date value.
    reportGrid.Columns.Add(new DataGridTemplateColumn {
      Header = "Date modified",
      Width = new DataGridLength(140),
      SortMemberPath = "LastWriteTime",
      CellTemplate = new FuncDataTemplate<FileListEntry>((_, _) => CreateDateModifiedCell()),
    });
    // A plain text column bound to Type; its text block is the CellTextBlock that a style below
    // adjusts.
    reportGrid.Columns.Add(new DataGridTextColumn {
      Header = "Type",
      Binding = new Binding("Type"),
      SortMemberPath = "Type",
      Width = new DataGridLength(110),
    });
    // Sorts by Length rather than by whatever text CreateSizeCell displays, so sizes order by
    // their numeric value.
    reportGrid.Columns.Add(new DataGridTemplateColumn {
      Header = "Size",
      Width = new DataGridLength(80),
      SortMemberPath = "Length",
      CellTemplate = new FuncDataTemplate<FileListEntry>((_, _) => CreateSizeCell()),
    });
    nameScope.Register("ReportGrid", reportGrid);

    // Builds one ListBox view. It shares the Entries source, the context menu builder and the
    // double-tap, key and selection handlers with the grid, binds IsVisible to the given flag,
    // adds the given style classes and registers the list in the captured scope. Each call builds
    // a separate context menu instance.
    ListBox CreateEntriesList(string name, string visibilityPath, params string[] classes) {
      var list = new ListBox {
        Name = name,
        SelectionMode = SelectionMode.Multiple,
        ContextMenu = CreateFileListContextMenu(),
      };
      // The classes choose which styles apply: every list gets file-list, the row list adds
      // file-rows for stretched alternating rows, and the icon layouts add file-icons.
      list.Classes.AddRange(classes);
      list.Bind(ItemsControl.ItemsSourceProperty, new Binding("Entries"));
      list.Bind(Visual.IsVisibleProperty, new Binding(visibilityPath));
      list.AddHandler(DoubleTappedEvent, OnEntriesDoubleTapped);
      list.AddHandler(KeyDownEvent, OnEntriesKeyDown);
      list.AddHandler(SelectingItemsControl.SelectionChangedEvent, OnEntriesSelectionChanged);
      nameScope.Register(name, list);
      return list;
    }

    // One row per entry, styled by file-rows; it keeps the ListBox's default items panel.
    var listViewList = CreateEntriesList("ListViewList", "IsListView", "file-list", "file-rows");
    listViewList.ItemTemplate = new FuncDataTemplate<FileListEntry>((_, _) => CreateListViewItem());

    // The extra file-small-icons class fixes each item at 124 pixels wide.
    var smallIconsList = CreateEntriesList("SmallIconsList", "IsSmallIconsView", "file-list", "file-icons", "file-small-icons");
    smallIconsList.ItemsPanel = new FuncTemplate<Panel>(CreateSmallIconsPanel);
    smallIconsList.ItemTemplate = new FuncDataTemplate<FileListEntry>((_, _) => CreateSmallIconItem());

    // Large icons and tiles differ only in panel and item template. Both disable horizontal
    // scrolling through file-icons, so their panels are measured against the visible width.
    var largeIconsList = CreateEntriesList("LargeIconsList", "IsLargeIconsView", "file-list", "file-icons");
    largeIconsList.ItemsPanel = new FuncTemplate<Panel>(CreateLargeIconsPanel);
    largeIconsList.ItemTemplate = new FuncDataTemplate<FileListEntry>((_, _) => CreateLargeIconItem());

    var tilesList = CreateEntriesList("TilesList", "IsTilesView", "file-list", "file-icons");
    tilesList.ItemsPanel = new FuncTemplate<Panel>(CreateTilesPanel);
    tilesList.ItemTemplate = new FuncDataTemplate<FileListEntry>((_, _) => CreateTileItem());

    // With ClipToBounds off, children are not cut at the list's own bounds. This is the only item
    // template that passes the data template's name scope on to its builder.
    var thumbnailsList = CreateEntriesList("ThumbnailsList", "IsThumbnailsView", "file-list", "file-icons");
    thumbnailsList.ClipToBounds = false;
    AutomationProperties.SetName(thumbnailsList, "File List Thumbnails");
    AutomationProperties.SetAutomationId(thumbnailsList, "ui.file-list-thumbnails");
    thumbnailsList.ItemsPanel = new FuncTemplate<Panel>(CreateThumbnailsPanel);
    thumbnailsList.ItemTemplate = new FuncDataTemplate<FileListEntry>((_, ns) => _BuildThumbnailItem(ns));

    // Shown inside the error panel: the text comes from ListingError, wraps to the panel width and
    // is slightly dimmed.
    var errorText = new TextBlock {
      Name = "ListingErrorText",
      TextAlignment = TextAlignment.Center,
      TextWrapping = TextWrapping.Wrap,
      Opacity = 0.85,
    };
    errorText.Bind(TextBlock.TextProperty, new Binding("ListingError"));
    // The brush comes from a resource observable, so the text follows later changes to
    // AppChromeForegroundBrush.
    errorText.Bind(TextBlock.ForegroundProperty, errorText.GetResourceObservable("AppChromeForegroundBrush"));
    nameScope.Register("ListingErrorText", errorText);

    // Shown only while CanGoUp is true; clicking runs GoUpCommand.
    var goUpButton = new Button { Name = "ListingErrorGoUpButton", Content = "Go up" };
    goUpButton.Bind(Visual.IsVisibleProperty, new Binding("CanGoUp"));
    goUpButton.Bind(Button.CommandProperty, new Binding("GoUpCommand"));
    nameScope.Register("ListingErrorGoUpButton", goUpButton);

    // Shows RootPath as its label and passes the same RootPath to NavigateCommand, so clicking
    // navigates to the path it displays.
    var rootButton = new Button { Name = "ListingErrorRootButton" };
    rootButton.Bind(ContentControl.ContentProperty, new Binding("RootPath"));
    rootButton.Bind(Button.CommandProperty, new Binding("NavigateCommand"));
    rootButton.Bind(Button.CommandParameterProperty, new Binding("RootPath"));
    nameScope.Register("ListingErrorRootButton", rootButton);

    var errorButtons = new StackPanel {
      Orientation = Orientation.Horizontal,
      HorizontalAlignment = HorizontalAlignment.Center,
      Spacing = 8,
    };
    errorButtons.Children.Add(goUpButton);
    errorButtons.Children.Add(rootButton);

    // Both visibility and action come from the view model, through CanShowLog and
    // ShowLogInExplorerCommand.
    var showLogButton = new Button {
      Name = "ShowLogInExplorerButton",
      Content = "Show log in Explorer",
      HorizontalAlignment = HorizontalAlignment.Center,
    };
    showLogButton.Bind(Visual.IsVisibleProperty, new Binding("CanShowLog"));
    showLogButton.Bind(Button.CommandProperty, new Binding("ShowLogInExplorerCommand"));
    nameScope.Register("ShowLogInExplorerButton", showLogButton);

    // The whole error block shows only while HasListingError is true, centred over the views with
    // a 24-pixel margin.
    var errorPanel = new StackPanel {
      Margin = new Thickness(24),
      HorizontalAlignment = HorizontalAlignment.Center,
      VerticalAlignment = VerticalAlignment.Center,
      Spacing = 8,
    };
    errorPanel.Bind(Visual.IsVisibleProperty, new Binding("HasListingError"));
    errorPanel.Children.Add(errorText);
    errorPanel.Children.Add(errorButtons);
    errorPanel.Children.Add(showLogButton);

    // The text is fixed; only the parent panel's visibility, bound to IsListingBusy, changes.
    var busyText = new TextBlock {
      Name = "ListingBusyText",
      TextAlignment = TextAlignment.Center,
      Text = "Loading…",
      Opacity = 0.85,
    };
    busyText.Bind(TextBlock.ForegroundProperty, busyText.GetResourceObservable("AppChromeForegroundBrush"));
    nameScope.Register("ListingBusyText", busyText);

    var busyPanel = new StackPanel {
      Margin = new Thickness(24),
      HorizontalAlignment = HorizontalAlignment.Center,
      VerticalAlignment = VerticalAlignment.Center,
    };
    busyPanel.Bind(Visual.IsVisibleProperty, new Binding("IsListingBusy"));
    busyPanel.Children.Add(busyText);

    // All the views share one Panel cell, so the visibility bindings alone decide what shows. The
    // error and busy panels are added last, so they are drawn above any view that is still
    // visible.
    var views = new Panel();
    views.Children.Add(reportGrid);
    views.Children.Add(listViewList);
    views.Children.Add(smallIconsList);
    views.Children.Add(largeIconsList);
    views.Children.Add(tilesList);
    views.Children.Add(thumbnailsList);
    views.Children.Add(errorPanel);
    views.Children.Add(busyPanel);

    // Docked at the top; it has no name and is not registered in the scope.
    var addressBar = new FileListAddressBarView();
    DockPanel.SetDock(addressBar, Dock.Top);

    // Child order matters: DockPanel fills the remaining space with its last child, so the views
    // must come after the address bar and the mask bar.
    var dock = new DockPanel();
    dock.Children.Add(addressBar);
    dock.Children.Add(maskBar);
    dock.Children.Add(views);

    // The pane class is the hook for any style that matches Border.pane.
    var pane = new Border { Child = dock };
    pane.Classes.Add("pane");
    Content = pane;

    // The scope is attached only now, after the whole tree exists, and Complete seals it, so every
    // Register call must come before this point.
    NameScope.SetNameScope(this, nameScope);
    nameScope.Complete();
  }

  /// <summary>
  /// Adds every selector style these controls rely on. When two styles of equal priority set the
  /// same property, the one added later wins, so each state style follows its base style.
  /// </summary>
  private void AddFileListStyles() {
    // The base look for every entries ListBox. Font family and size are read once at build time,
    // while the brushes stay live through DynamicResource.
    Styles.Add(new Style(x => x.OfType<ListBox>().Class("file-list")) {
      Setters = {
        new Setter(TemplatedControl.BackgroundProperty, DynamicResource("AppChromeSurfaceBrush")),
        new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0)),
        new Setter(TemplatedControl.PaddingProperty, new Thickness(2)),
        new Setter(TemplatedControl.FontFamilyProperty, FindStaticResource("AppChromeFont")),
        new Setter(TemplatedControl.FontSizeProperty, FindStaticResource("AppChromeFontSize")),
        new Setter(TemplatedControl.ForegroundProperty, DynamicResource("AppChromeForegroundBrush")),
        new Setter(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto),
      },
    });
    // Disabling horizontal scrolling makes the scroll viewer give icon panels the viewport width,
    // so wrapping panels break lines at the visible edge instead of scrolling sideways.
    Styles.Add(new Style(x => x.OfType<ListBox>().Class("file-icons")) {
      Setters = {
        new Setter(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled),
      },
    });
    // Item defaults: no minimum height, tight padding, square corners. The opacity setter binds
    // ItemOpacity against each item's FileListEntry, so single entries can be drawn dimmed.
    Styles.Add(new Style(x => x.OfType<ListBox>().Class("file-list").Descendant().OfType<ListBoxItem>()) {
      Setters = {
        new Setter(Layoutable.MinHeightProperty, 0d),
        new Setter(TemplatedControl.PaddingProperty, new Thickness(3, 1, 3, 1)),
        new Setter(Layoutable.MarginProperty, new Thickness(0)),
        new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(0)),
        new Setter(TemplatedControl.ForegroundProperty, DynamicResource("AppChromeForegroundBrush")),
        new Setter(Visual.OpacityProperty, new Binding("ItemOpacity")),
      },
    });
    // Rows of the plain list stretch across the full width, with the base surface brush.
    Styles.Add(new Style(x => x.OfType<ListBox>().Class("file-rows").Descendant().OfType<ListBoxItem>()) {
      Setters = {
        new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch),
        new Setter(TemplatedControl.PaddingProperty, new Thickness(4, 1, 4, 1)),
        new Setter(TemplatedControl.BackgroundProperty, DynamicResource("AppChromeSurfaceBrush")),
      },
    });
    // NthChild(2, 0) matches items at positions 2, 4, 6 and on, counting from 1, so every second
    // row gets the alternate brush; the third row, for example, keeps the base brush from the
    // style above.
    Styles.Add(new Style(x => x.OfType<ListBox>().Class("file-rows").Descendant().OfType<ListBoxItem>().NthChild(2, 0)) {
      Setters = {
        new Setter(TemplatedControl.BackgroundProperty, DynamicResource("AppChromeAltSurfaceBrush")),
      },
    });
    // Icon items stretch to fill the cell their panel gives them and clip their own content, so
    // long names cannot spill into neighbouring items.
    Styles.Add(new Style(x => x.OfType<ListBox>().Class("file-icons").Descendant().OfType<ListBoxItem>()) {
      Setters = {
        new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch),
        new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Stretch),
        new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch),
        new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Stretch),
        new Setter(TemplatedControl.PaddingProperty, new Thickness(4, 3, 4, 3)),
        new Setter(Visual.ClipToBoundsProperty, true),
      },
    });
    // A fixed 124-pixel width, applied only to lists carrying the file-small-icons class.
    Styles.Add(new Style(x => x.OfType<ListBox>().Class("file-small-icons").Descendant().OfType<ListBoxItem>()) {
      Setters = {
        new Setter(Layoutable.WidthProperty, 124d),
      },
    });
    // Every item presenter gets a 1-pixel border in fully transparent white. When the selected
    // style swaps in a visible border brush, the item's content does not shift.
    Styles.Add(new Style(x => x.OfType<ListBox>().Class("file-list").Descendant().OfType<ListBoxItem>()
        .Template().OfType<ContentPresenter>().Name("PART_ContentPresenter")) {
      Setters = {
        new Setter(ContentPresenter.BorderBrushProperty, new ImmutableSolidColorBrush(0x00FFFFFFu)),
        new Setter(ContentPresenter.BorderThicknessProperty, new Thickness(1)),
      },
    });
    // The presenter inside an icon item must stretch as well, or the item would still paint only
    // at its content size.
    Styles.Add(new Style(x => x.OfType<ListBox>().Class("file-icons").Descendant().OfType<ListBoxItem>()
        .Template().OfType<ContentPresenter>().Name("PART_ContentPresenter")) {
      Setters = {
        new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch),
        new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Stretch),
      },
    });
    // The hover brush is set on the presenter named PART_ContentPresenter in the item's template,
    // not on the item itself.
    Styles.Add(new Style(x => x.OfType<ListBox>().Class("file-list").Descendant().OfType<ListBoxItem>().Class(":pointerover")
        .Template().OfType<ContentPresenter>().Name("PART_ContentPresenter")) {
      Setters = {
        new Setter(ContentPresenter.BackgroundProperty, DynamicResource("AppChromeHoverBrush")),
      },
    });
    // Selected items get the selection background, border and foreground.
    Styles.Add(new Style(x => x.OfType<ListBox>().Class("file-list").Descendant().OfType<ListBoxItem>().Class(":selected")
        .Template().OfType<ContentPresenter>().Name("PART_ContentPresenter")) {
      Setters = {
        new Setter(ContentPresenter.BackgroundProperty, DynamicResource("AppChromeSelectionBrush")),
        new Setter(ContentPresenter.BorderBrushProperty, DynamicResource("AppChromeSelectionBorderBrush")),
        new Setter(ContentPresenter.ForegroundProperty, DynamicResource("AppChromeForegroundBrush")),
      },
    });
    // The selected-and-hovered case repeats the selected setters, so hovering a selected item
    // keeps the selection look instead of the hover brush.
    Styles.Add(new Style(x => x.OfType<ListBox>().Class("file-list").Descendant().OfType<ListBoxItem>().Class(":selected").Class(":pointerover")
        .Template().OfType<ContentPresenter>().Name("PART_ContentPresenter")) {
      Setters = {
        new Setter(ContentPresenter.BackgroundProperty, DynamicResource("AppChromeSelectionBrush")),
        new Setter(ContentPresenter.BorderBrushProperty, DynamicResource("AppChromeSelectionBorderBrush")),
        new Setter(ContentPresenter.ForegroundProperty, DynamicResource("AppChromeForegroundBrush")),
      },
    });
    // Grid-wide fonts, brushes and automatic scroll bars; the 22-pixel header height repeats the
    // value set on the control.
    Styles.Add(new Style(x => x.OfType<DataGrid>().Class("file-report")) {
      Setters = {
        new Setter(TemplatedControl.FontFamilyProperty, FindStaticResource("AppChromeFont")),
        new Setter(TemplatedControl.FontSizeProperty, FindStaticResource("AppChromeFontSize")),
        new Setter(TemplatedControl.ForegroundProperty, DynamicResource("AppChromeForegroundBrush")),
        new Setter(TemplatedControl.BackgroundProperty, DynamicResource("AppChromeSurfaceBrush")),
        new Setter(DataGrid.RowBackgroundProperty, DynamicResource("AppChromeSurfaceBrush")),
        new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0)),
        new Setter(DataGrid.ColumnHeaderHeightProperty, 22d),
        new Setter(DataGrid.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto),
        new Setter(DataGrid.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Auto),
      },
    });
    // Headers use normal weight, the header brushes and visible separators between columns.
    Styles.Add(new Style(x => x.OfType<DataGrid>().Class("file-report").Descendant().OfType<DataGridColumnHeader>()) {
      Setters = {
        new Setter(TemplatedControl.FontFamilyProperty, FindStaticResource("AppChromeFont")),
        new Setter(TemplatedControl.FontSizeProperty, FindStaticResource("AppChromeFontSize")),
        new Setter(TemplatedControl.FontWeightProperty, FontWeight.Normal),
        new Setter(TemplatedControl.ForegroundProperty, DynamicResource("AppChromeHeaderForegroundBrush")),
        new Setter(TemplatedControl.BackgroundProperty, DynamicResource("AppChromeHeaderBrush")),
        new Setter(Layoutable.MinHeightProperty, 22d),
        new Setter(TemplatedControl.PaddingProperty, new Thickness(6, 0, 4, 0)),
        new Setter(DataGridColumnHeader.SeparatorBrushProperty, DynamicResource("AppChromeSeparatorBrush")),
        new Setter(DataGridColumnHeader.AreSeparatorsVisibleProperty, true),
      },
    });
    // Rows are forced to exactly 20 pixels and dimmed per entry through the same ItemOpacity
    // binding the lists use.
    Styles.Add(new Style(x => x.OfType<DataGrid>().Class("file-report").Descendant().OfType<DataGridRow>()) {
      Setters = {
        new Setter(Layoutable.MinHeightProperty, 20d),
        new Setter(Layoutable.HeightProperty, 20d),
        new Setter(TemplatedControl.ForegroundProperty, DynamicResource("AppChromeForegroundBrush")),
        new Setter(TemplatedControl.BackgroundProperty, DynamicResource("AppChromeSurfaceBrush")),
        new Setter(Visual.OpacityProperty, new Binding("ItemOpacity")),
      },
    });
    // The same every-second-row shading as the plain list: rows 2, 4, 6 and on get the alternate
    // brush.
    Styles.Add(new Style(x => x.OfType<DataGrid>().Class("file-report").Descendant().OfType<DataGridRow>().NthChild(2, 0)) {
      Setters = {
        new Setter(TemplatedControl.BackgroundProperty, DynamicResource("AppChromeAltSurfaceBrush")),
      },
    });
    // With no minimum height, cells fit inside the forced 20-pixel rows.
    Styles.Add(new Style(x => x.OfType<DataGrid>().Class("file-report").Descendant().OfType<DataGridCell>()) {
      Setters = {
        new Setter(TemplatedControl.FontFamilyProperty, FindStaticResource("AppChromeFont")),
        new Setter(TemplatedControl.FontSizeProperty, FindStaticResource("AppChromeFontSize")),
        new Setter(TemplatedControl.ForegroundProperty, DynamicResource("AppChromeForegroundBrush")),
        new Setter(TemplatedControl.PaddingProperty, new Thickness(4, 0, 4, 0)),
        new Setter(Layoutable.MinHeightProperty, 0d),
      },
    });
    // Takes the 6,0,6,0 margin stored at the top of BuildLayout. The lookup happens once, here, so
    // that resource must already be in Resources.
    Styles.Add(new Style(x => x.OfType<DataGrid>().Class("file-report").Descendant().OfType<DataGridCell>()
        .Descendant().OfType<TextBlock>().Name("CellTextBlock")) {
      Setters = {
        new Setter(Layoutable.MarginProperty, FindStaticResource("DataGridTextColumnCellTextBlockMargin")),
      },
    });
    // Hides the focused cell's focus rectangle, so keyboard focus shows only as row selection.
    Styles.Add(new Style(x => x.OfType<DataGrid>().Class("file-report").Descendant().OfType<DataGridCell>().Class(":focus")
        .Template().OfType<Grid>().Name("FocusVisual")) {
      Setters = {
        new Setter(Visual.IsVisibleProperty, false),
      },
    });
    // The row template's background rectangle gets a fully transparent fill and stroke, so the
    // row's own alternating background shows through while the row is neither hovered nor
    // selected.
    Styles.Add(new Style(x => x.OfType<DataGrid>().Class("file-report").Descendant().OfType<DataGridRow>()
        .Template().OfType<Rectangle>().Name("BackgroundRectangle")) {
      Setters = {
        new Setter(Shape.FillProperty, new ImmutableSolidColorBrush(0x00FFFFFFu)),
        new Setter(Shape.StrokeProperty, new ImmutableSolidColorBrush(0x00FFFFFFu)),
        new Setter(Shape.StrokeThicknessProperty, 1d),
      },
    });
    // Hovering fills the rectangle and forces its opacity to 1.
    Styles.Add(new Style(x => x.OfType<DataGrid>().Class("file-report").Descendant().OfType<DataGridRow>().Class(":pointerover")
        .Template().OfType<Rectangle>().Name("BackgroundRectangle")) {
      Setters = {
        new Setter(Shape.FillProperty, DynamicResource("AppChromeHoverBrush")),
        new Setter(Visual.OpacityProperty, 1d),
      },
    });
    // Four styles cover selected alone and selected combined with hover, focus or both. They share
    // identical setters, so no combination falls back to a different look.
    Styles.Add(new Style(x => x.OfType<DataGrid>().Class("file-report").Descendant().OfType<DataGridRow>().Class(":selected")
        .Template().OfType<Rectangle>().Name("BackgroundRectangle")) {
      Setters = { SelectedRowSetters() },
    });
    Styles.Add(new Style(x => x.OfType<DataGrid>().Class("file-report").Descendant().OfType<DataGridRow>().Class(":selected").Class(":pointerover")
        .Template().OfType<Rectangle>().Name("BackgroundRectangle")) {
      Setters = { SelectedRowSetters() },
    });
    Styles.Add(new Style(x => x.OfType<DataGrid>().Class("file-report").Descendant().OfType<DataGridRow>().Class(":selected").Class(":focus")
        .Template().OfType<Rectangle>().Name("BackgroundRectangle")) {
      Setters = { SelectedRowSetters() },
    });
    Styles.Add(new Style(x => x.OfType<DataGrid>().Class("file-report").Descendant().OfType<DataGridRow>().Class(":selected").Class(":pointerover").Class(":focus")
        .Template().OfType<Rectangle>().Name("BackgroundRectangle")) {
      Setters = { SelectedRowSetters() },
    });
    // The mask box stretches its content as well as itself, so the text area widens with the box.
    Styles.Add(new Style(x => x.OfType<ComboBox>().Class("mask-filter")) {
      Setters = {
        new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch),
        new Setter(ComboBox.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch),
      },
    });
    // The shared look for tool-action buttons and toggle buttons: 6-pixel left margin, vertical
    // centring and bold text. The quick filter strip overrides the margin for its own toggles.
    Styles.Add(new Style(x => Selectors.Or(x.OfType<Button>().Class("tool-action"), x.OfType<ToggleButton>().Class("tool-action"))) {
      Setters = {
        new Setter(Layoutable.MarginProperty, new Thickness(6, 0, 0, 0)),
        new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center),
        new Setter(TemplatedControl.FontWeightProperty, FontWeight.Bold),
      },
    });
  }

  /// <summary>
  /// Builds a new array of new setters on each call, so each selected-row style holds its own
  /// setter objects. Opacity is forced to 1 so the selection fill is not faded.
  /// </summary>
  private static SetterBase[] SelectedRowSetters() {
    return new SetterBase[] {
      new Setter(Shape.FillProperty, DynamicResource("AppChromeSelectionBrush")),
      new Setter(Shape.StrokeProperty, DynamicResource("AppChromeSelectionBorderBrush")),
      new Setter(Visual.OpacityProperty, 1d),
    };
  }

  /// <summary>
  /// Wraps a key in a DynamicResourceExtension. A setter holding it resolves the key from the
  /// styled control's resources when applied, and updates if that resource changes.
  /// </summary>
  private static DynamicResourceExtension DynamicResource(string key) => new(key);

  /// <summary>
  /// Resolves a resource once, at call time: first through this control's lookup, then through the
  /// application's resources. It returns null if neither has the key or there is no current
  /// application, and unlike DynamicResource it does not track later changes.
  /// </summary>
  private object? FindStaticResource(string key) {
    if (this.TryFindResource(key, out var value)) return value;
    return Application.Current?.FindResource(key);
  }
}
