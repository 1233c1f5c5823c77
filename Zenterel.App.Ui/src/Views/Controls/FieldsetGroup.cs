/*
 * Builds two templated controls whose templates are made in code in their constructors. Each
 * template binds its parts to the owner's styled properties with the indexer binding form, so
 * later changes to Header, Label, tips, content or content template reach the parts without
 * rebuilding them. FieldsetGroup puts a header docked at the top and the content into a bordered
 * DockPanel. FilterEditorLabeledRow places a label and a field in a two-column Grid, whose label
 * column is shared across rows.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Layout;
using Avalonia.Media;

namespace Zenterel.App.Ui.Views.Controls;

/// <summary>A framed group of settings with a bold header (an HTML fieldset), optional tip on the header.</summary>
public class FieldsetGroup : HeaderedContentControl
{
  public static readonly StyledProperty<object?> HeaderToolTipProperty =
    AvaloniaProperty.Register<FieldsetGroup, object?>(nameof(HeaderToolTip));

  public object? HeaderToolTip
  {
    get => GetValue(HeaderToolTipProperty);
    set => SetValue(HeaderToolTipProperty, value);
  }

  /// <summary>
  /// Keys styles to this type itself; MultilineEntriesFieldset overrides this again so that styles
  /// written for FieldsetGroup still apply to it.
  /// </summary>
  protected override Type StyleKeyOverride => typeof(FieldsetGroup);

  public FieldsetGroup()
  {
    Template = new FuncControlTemplate<FieldsetGroup>((owner, scope) =>
    {
      var header = new TextBlock { FontWeight = FontWeight.SemiBold, Margin = new Thickness(0, 0, 0, 6) };
      // These are bindings, not copies, so a Header or HeaderToolTip set after the template is
      // applied still updates the header; a null tip shows no tooltip.
      header[!TextBlock.TextProperty] = owner[!HeaderProperty];
      header[!ToolTip.TipProperty] = owner[!HeaderToolTipProperty];
      DockPanel.SetDock(header, Dock.Top);
      // The ContentControl base recognises its content host by the name PART_ContentPresenter;
      // registering it in the template's name scope lets lookups by that name find it.
      var content = new ContentPresenter { Name = "PART_ContentPresenter" }.RegisterInNameScope(scope);
      content[!ContentPresenter.ContentProperty] = owner[!ContentProperty];
      content[!ContentPresenter.ContentTemplateProperty] = owner[!ContentTemplateProperty];
      var border = new Border
      {
        BorderThickness = new Thickness(1),
        CornerRadius = new CornerRadius(3),
        Padding = new Thickness(10, 8),
        Child = new DockPanel { Children = { header, content } },
      };
      // A dynamic resource is looked up by key where the border sits in the tree, and it follows
      // later changes to that resource, such as a theme switch.
      border[!Border.BorderBrushProperty] = new Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("AppChromeBorderBrush");
      return border;
    });
  }
}

/// <summary>A label beside a field; the label column is shared within a Grid.IsSharedSizeScope.</summary>
public class FilterEditorLabeledRow : ContentControl
{
  public static readonly StyledProperty<string?> LabelProperty =
    AvaloniaProperty.Register<FilterEditorLabeledRow, string?>(nameof(Label));

  public static readonly StyledProperty<object?> LabelToolTipProperty =
    AvaloniaProperty.Register<FilterEditorLabeledRow, object?>(nameof(LabelToolTip));

  public string? Label
  {
    get => GetValue(LabelProperty);
    set => SetValue(LabelProperty, value);
  }

  public object? LabelToolTip
  {
    get => GetValue(LabelToolTipProperty);
    set => SetValue(LabelToolTipProperty, value);
  }

  protected override Type StyleKeyOverride => typeof(FilterEditorLabeledRow);

  public FilterEditorLabeledRow()
  {
    Template = new FuncControlTemplate<FilterEditorLabeledRow>((owner, scope) =>
    {
      // The right margin of 8 is the only gap between the label and the field.
      var label = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 8, 0) };
      label[!TextBlock.TextProperty] = owner[!LabelProperty];
      label[!ToolTip.TipProperty] = owner[!LabelToolTipProperty];
      var content = new ContentPresenter { Name = "PART_ContentPresenter" }.RegisterInNameScope(scope);
      content[!ContentPresenter.ContentProperty] = owner[!ContentProperty];
      content[!ContentPresenter.ContentTemplateProperty] = owner[!ContentTemplateProperty];
      // Forwarding HorizontalContentAlignment lets a row set how its field sits in the star
      // column, for example stretched or left-aligned.
      content[!ContentPresenter.HorizontalContentAlignmentProperty] = owner[!HorizontalContentAlignmentProperty];
      Grid.SetColumn(content, 1);
      var grid = new Grid { Children = { label, content } };
      // Every row inside one Grid.IsSharedSizeScope gives this Auto column the width of the widest
      // label, so the fields line up. Outside such a scope, each row sizes its own label.
      grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto) { SharedSizeGroup = "FilterEditorLabel" });
      grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
      return grid;
    });
  }
}
