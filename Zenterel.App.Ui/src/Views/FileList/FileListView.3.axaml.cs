/*
 * Builds, in code, the panel and data templates the file list uses for its tool action buttons,
 * its grid cells and its thumbnail layout. Each template creates fresh controls for each item and
 * binds them to that item's properties by path name, so bound items must expose those names. The
 * tool action template is the only instance method here. It needs the view's own name scope so
 * that each button can reach the command on the element named FileListRoot. Both name columns
 * share one icon-and-label builder.
 */
using System;
using System.Security.Cryptography;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Zenterel.App.Ui.Converters;

namespace Zenterel.App.Ui.Views.FileList;

public partial class FileListView : UserControl
{
    private static ITemplate<Panel?> CreateToolActionsPanelTemplate()
    {
        return new FuncTemplate<Panel?>(() => new WrapPanel
        {
            Orientation = Orientation.Horizontal,
            ItemSpacing = 2,
            LineSpacing = 2
        });
    }

    private IDataTemplate CreateToolActionTemplate()
    {
        return new FuncDataTemplate<object>((_, _) =>
        {
            var button = new ToggleButton();
            button.Classes.Add("tool-action");
            // The binding is one way, so clicking never writes the checked state back to the item.
            // The check mark only follows the item's IsChecked value.
            button.Bind(ToggleButton.IsCheckedProperty, new Binding("IsChecked") { Mode = BindingMode.OneWay });

            // Inside the template, the data context is the tool item, not the view. The
            // ElementName lookup therefore needs the view's name scope to find FileListRoot and
            // its DataContext. That scope is held through a weak reference.
            var rootScope = NameScope.GetNameScope(this);
            button.Bind(Button.CommandProperty, new Binding("DataContext.ToggleToolActionCommand")
            {
                ElementName = "FileListRoot",
                NameScope = new WeakReference<INameScope?>(rootScope)
            });
            // The item's Id goes to ToggleToolActionCommand as its parameter, so one shared
            // command can tell which tool was toggled.
            button.Bind(Button.CommandParameterProperty, new Binding("Id"));
            button.Bind(ToolTip.TipProperty, new Binding("Label"));
            button.Bind(AutomationProperties.NameProperty, new Binding("Label"));
            button.Bind(AutomationProperties.AutomationIdProperty, new Binding("AutomationId"));

            var icon = new TemplatedControl();
            button.Content = icon;
            icon.Width = 24;
            icon.Height = 24;
            // The converter turns IconKey into a control template, which the 24 by 24 icon control
            // then renders as its look.
            icon.Bind(TemplatedControl.TemplateProperty, new Binding("IconKey")
            {
                Converter = ResourceKeyToControlTemplateConverter.Instance
            });

            return button;
        });
    }

    private static IDataTemplate CreateOriginalNameCellTemplate()
    {
        return new FuncDataTemplate<object>((_, _) => CreateIconLabel());
    }

    private static IDataTemplate CreateTextCellTemplate()
    {
        return new FuncDataTemplate<object>((_, _) =>
        {
            var text = new TextBlock();
            text.Bind(TextBlock.TextProperty, new Binding("Text"));
            text.HorizontalAlignment = HorizontalAlignment.Left;
            text.VerticalAlignment = VerticalAlignment.Center;
            return text;
        });
    }

    private static IDataTemplate CreateValueCellTemplate()
    {
        return new FuncDataTemplate<object>((_, _) =>
        {
            var text = new TextBlock();
            text.Bind(TextBlock.TextProperty, new Binding("Value"));
            text.HorizontalAlignment = HorizontalAlignment.Right;
            text.VerticalAlignment = VerticalAlignment.Center;
            // The text sits on the right with 8 units of right padding, so values line up on the
            // right and keep clear of the column edge.
            text.Padding = new Thickness(0, 0, 8, 0);
            return text;
        });
    }

    private static IDataTemplate CreateNewNameCellTemplate()
    {
        return new FuncDataTemplate<object>((_, _) => CreateIconLabel());
    }

    private static ITemplate<Panel?> CreateThumbnailPanelTemplate()
    {
        // Each thumbnail gets a fixed 124-unit slot. For example, a panel 500 units wide fits four
        // per row, since 4 × 124 = 496.
        return new FuncTemplate<Panel?>(() => new WrapPanel
        {
            ItemWidth = 124
        });
    }

    /// <summary>
    /// Lays out a 16 by 16 image bound to Icon, then a text bound to Name, with 4 units between
    /// them.
    /// </summary>
    private static Control CreateIconLabel()
    {
        var panel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 4
        };

        var image = new Image
        {
            Width = 16,
            Height = 16,
            VerticalAlignment = VerticalAlignment.Center
        };
        panel.Children.Add(image);
        image.Bind(Image.SourceProperty, new Binding("Icon"));

        var label = new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center
        };
        panel.Children.Add(label);
        label.Bind(TextBlock.TextProperty, new Binding("Name"));

        return panel;
    }
}
