/*
 * Builds the controls and items panels that the File List's view modes and quick-filter strip use
 * as templates, and registers the vector icon templates they look up by key. Each view mode pairs
 * a panel factory with an item factory whose children bind to the entry's Icon, Name and text
 * properties, so the same entries render differently per mode. Quick-filter toggles bind to their
 * own item and reach the hosting view's command through an ancestor lookup. Icon templates are
 * stored as resources under string keys and drawn as stroked paths in the chrome's foreground
 * brush.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;

namespace Zenterel.App.Ui.Views.FileList;

/// <summary>The item and panel factories of the File List's views and the quick-filter strip.</summary>
public partial class FileListView : UserControl
{
  private static Panel CreateQuickFilterPanel() => new StackPanel { Orientation = Orientation.Horizontal, Spacing = 2 };

  /// <summary>
  /// Each toggle's DataContext is one quick-filter item, so its pressed state, tooltip, automation
  /// id and icon key all come from that item.
  /// </summary>
  private Control CreateQuickFilterItem()
  {
    var button = new ToggleButton { Padding = new Thickness(2) };
    button.Classes.Add("tool-action");
    // OneWay: the pressed state follows the mask; a click runs the command, which changes the mask.
    button.Bind(ToggleButton.IsCheckedProperty, new Binding("IsPressed") { Mode = BindingMode.OneWay });
    // The item's own DataContext has no command, so the binding climbs to the enclosing
    // FileListView and uses its view model's command; the "." parameter passes the filter item
    // itself.
    button.Bind(Button.CommandProperty, new Binding("DataContext.ApplyQuickFilterCommand")
    {
      RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(FileListView) },
    });
    button.Bind(Button.CommandParameterProperty, new Binding("."));
    button.Bind(ToolTip.TipProperty, new Binding("Tooltip"));
    button.Bind(AutomationProperties.NameProperty, new Binding("Tooltip"));
    button.Bind(AutomationProperties.AutomationIdProperty, new Binding("AutomationId"));
    var icon = new TemplatedControl { Width = 20, Height = 20 };
    // The key is resolved through FindStaticResource when the binding delivers it; a null key or a
    // key with no matching resource leaves the icon without a template.
    icon.Bind(TemplatedControl.TemplateProperty, new Binding("IconTemplateKey")
    {
      Converter = new FuncValueConverter<string?, IControlTemplate?>(key => key is null ? null : FindStaticResource(key) as IControlTemplate),
    });
    button.Content = icon;
    return button;
  }

  /// <summary>
  /// This is the shared icon-and-name layout for the report's Name cell, the List view and Small
  /// icons; every caller passes 16.
  /// </summary>
  private static Control CreateIconLabel(double iconSize)
  {
    var panel = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 4, VerticalAlignment = VerticalAlignment.Center };
    var image = new Image { Width = iconSize, Height = iconSize, VerticalAlignment = VerticalAlignment.Center };
    image.Bind(Image.SourceProperty, new Binding("Icon"));
    // Trimming ends a long name with an ellipsis instead of letting it overflow the cell or item.
    var label = new TextBlock { VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };
    label.Bind(TextBlock.TextProperty, new Binding("Name"));
    panel.Children.Add(image);
    panel.Children.Add(label);
    return panel;
  }

  private static Control CreateNameCell() => CreateIconLabel(16);

  private static Control CreateDateModifiedCell()
  {
    var text = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
    text.Bind(TextBlock.TextProperty, new Binding("DateModifiedText"));
    return text;
  }

  private static Control CreateSizeCell()
  {
    // Right alignment makes size values in the column share a right edge.
    var text = new TextBlock { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Right };
    text.Bind(TextBlock.TextProperty, new Binding("SizeText"));
    return text;
  }

  private static Control CreateListViewItem() => CreateIconLabel(16);

  private static Panel CreateSmallIconsPanel() => new WrapPanel { Orientation = Orientation.Horizontal };

  private static Control CreateSmallIconItem() => CreateIconLabel(16);

  /// <summary>
  /// Every item gets a 96×92 cell, inside which the 48 px icon sits above at most two lines of
  /// name.
  /// </summary>
  private static Panel CreateLargeIconsPanel() => new VirtualizingWrapPanel { ItemWidth = 96, ItemHeight = 92 };

  private static Control CreateLargeIconItem()
  {
    var panel = new StackPanel { Spacing = 2 };
    var image = new Image { Width = 48, Height = 48, HorizontalAlignment = HorizontalAlignment.Center };
    image.Bind(Image.SourceProperty, new Binding("Icon"));
    // Wrapping with MaxLines 2 lets a long name take a second line, and anything beyond that is
    // cut with an ellipsis.
    var label = new TextBlock
    {
      TextAlignment = TextAlignment.Center,
      TextWrapping = TextWrapping.Wrap,
      TextTrimming = TextTrimming.CharacterEllipsis,
      MaxLines = 2,
    };
    label.Bind(TextBlock.TextProperty, new Binding("Name"));
    panel.Children.Add(image);
    panel.Children.Add(label);
    return panel;
  }

  private static Panel CreateTilesPanel() => new VirtualizingWrapPanel { ItemWidth = 230, ItemHeight = 52 };

  private static Control CreateTileItem()
  {
    // The Auto column takes the 40 px image, and the star column gives the rest of the 230 px tile
    // to the name and description.
    var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*") };
    var image = new Image { Width = 40, Height = 40, VerticalAlignment = VerticalAlignment.Center };
    image.Bind(Image.SourceProperty, new Binding("Icon"));
    var lines = new StackPanel { Margin = new Thickness(6, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
    Grid.SetColumn(lines, 1);
    var name = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis };
    name.Bind(TextBlock.TextProperty, new Binding("Name"));
    var description = new TextBlock { Opacity = 0.7, TextTrimming = TextTrimming.CharacterEllipsis };
    description.Bind(TextBlock.TextProperty, new Binding("Description"));
    lines.Children.Add(name);
    lines.Children.Add(description);
    grid.Children.Add(image);
    grid.Children.Add(lines);
    return grid;
  }

  private static Panel CreateThumbnailsPanel() => new VirtualizingWrapPanel { ItemWidth = 124, ItemHeight = 140 };
}

/// <summary>The icon templates the File List looks up by key (exclude masks and the quick filters), drawn in the chrome's foreground;
/// also the dialogs' copy and check icons and help bulb, which the application's resources hold for every window.</summary>
internal static class FileListIconTemplates
{
  /// <summary>
  /// The copy and check entries are control templates, but the bulb is stored as a bare Geometry,
  /// so whatever uses it must draw the shape itself.
  /// </summary>
  public static void AddDialogIconsTo(IResourceDictionary resources)
  {
    resources["CopyIconTemplate"] = _Icon("M8,7 L20,7 L20,21 L8,21 Z M4,17 L4,3 L16,3 L16,7");
    resources["CheckIconTemplate"] = _Icon("M4,12.5 L9.5,18 L20,6");
    resources["FilterEditorBulbGeometry"] = Geometry.Parse(
      "M8,1 C5.2,1 3,3.2 3,6 C3,7.9 4.1,9.1 5.5,10.2 L5.5,12 L10.5,12 L10.5,10.2 C11.9,9.1 13,7.9 13,6 C13,3.2 10.8,1 8,1 Z " +
      "M5.8,12.8 L10.2,12.8 L10.2,13.8 L5.8,13.8 Z M6.6,14.4 L9.4,14.4 C9.4,15.2 8.8,15.6 8,15.6 C7.2,15.6 6.6,15.2 6.6,14.4 Z");
  }

  /// <summary>
  /// BuildLayout calls this before building styles and the exclude-masks button. The keys must
  /// match IconTemplateKey values and the key that button looks up.
  /// </summary>
  public static void AddTo(IResourceDictionary resources)
  {
    resources["ExcludeMasksIconTemplate"] = _Icon("M3,12 a9,9 0 1 0 18,0 a9,9 0 1 0 -18,0 M5.6,5.6 L18.4,18.4");
    resources["QuickFilterImagesIconTemplate"] = _Icon("M3,5 L21,5 L21,19 L3,19 Z M5,17 L10,11 L14,15 L16,13 L19,17 Z");
    resources["QuickFilterAudioIconTemplate"] =
      _Icon("M6.5,18 a2.5,2.5 0 1 0 5,0 a2.5,2.5 0 1 0 -5,0 M11.5,18 L11.5,5 L19,3.5 L19,15.5 M14,15.5 a2.5,2.5 0 1 0 5,0 a2.5,2.5 0 1 0 -5,0");
    resources["QuickFilterVideoIconTemplate"] = _Icon("M3,6 L16,6 L16,18 L3,18 Z M16,10 L21,7 L21,17 L16,14");
    resources["QuickFilterDocumentsIconTemplate"] = _Icon("M6,3 L14,3 L18,7 L18,21 L6,21 Z M9,10 L15,10 M9,13 L15,13 M9,16 L13,16");
  }

  /// <summary>
  /// Each use of the template creates a new Path, so every control sharing a key gets its own
  /// shape. Uniform stretch scales the path to the control's 20 or 24 px box and keeps its aspect
  /// ratio.
  /// </summary>
  private static IControlTemplate _Icon(string data) =>
    new FuncControlTemplate<TemplatedControl>((_, _) =>
    {
      var path = new Avalonia.Controls.Shapes.Path { Data = Geometry.Parse(data), Stretch = Stretch.Uniform, StrokeThickness = 1.5 };
      // A resource observable re-reads the brush when the resource changes, so icon strokes follow
      // theme switches.
      path.Bind(Shape.StrokeProperty, path.GetResourceObservable("AppChromeForegroundBrush"));
      return path;
    });
}
