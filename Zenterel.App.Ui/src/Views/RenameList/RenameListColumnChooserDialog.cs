using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Layout;
using Zenterel.App.Ui.ViewModels.RenameList;
using Zenterel.Models.RenameList;

namespace Zenterel.App.Ui.Views.RenameList;

/// <summary>
/// The column chooser (built in code): field groups as a tree, the chosen group's fields with "Add" (original value)
/// and "Add new" (preview value), and the shown columns with Up, Down and Remove. OK closes with true.
/// </summary>
public sealed class RenameListColumnChooserDialog : Window
{
    public RenameListColumnChooserDialog(RenameListColumnChooserViewModel chooser)
    {
        Title = "Rename List columns";
        Width = 720;
        Height = 460;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        ShowInTaskbar = false;
        DataContext = chooser;
        ModalDialogKeyboard.Attach(this);

        var groups = new TreeView
        {
            ItemsSource = chooser.Groups,
            ItemTemplate = new FuncTreeDataTemplate<RenameListFieldGroupOption>((option, _) => new TextBlock { Text = option.DisplayName }, option => option.Children),
        };
        groups.SelectionChanged += (_, _) => chooser.SelectedGroup = groups.SelectedItem as RenameListFieldGroupOption;

        var fields = new ListBox
        {
            SelectionMode = SelectionMode.Multiple,
            ItemTemplate = new FuncDataTemplate<RenameListField>((field, _) => new TextBlock { Text = field?.DisplayName, [ToolTip.TipProperty] = field?.Tip }),
        };
        fields.Bind(ItemsControl.ItemsSourceProperty, new Avalonia.Data.ReflectionBinding(nameof(RenameListColumnChooserViewModel.GroupFields)));

        var shown = new ListBox
        {
            SelectionMode = SelectionMode.Multiple,
            ItemTemplate = new FuncDataTemplate<RenameListFieldShuttleColumnRow>((row, _) =>
                new TextBlock { Text = row is null ? "" : row.DisplayName + (row.IsPreview ? " (new)" : ""), [ToolTip.TipProperty] = row?.Tip }),
        };
        shown.Bind(ItemsControl.ItemsSourceProperty, new Avalonia.Data.ReflectionBinding(nameof(RenameListColumnChooserViewModel.ShownRows)));
        shown.SelectionChanged += (_, _) => chooser.Select([.. shown.Selection.SelectedIndexes]);

        void AddFields(bool preview)
        {
            foreach (RenameListField field in fields.SelectedItems?.OfType<RenameListField>().ToList() ?? [])
            {
                chooser.Add(field, preview);
            }

            _Reselect(shown, chooser);
        }

        var middle = new StackPanel { Spacing = 6, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(6, 0) };
        middle.Children.Add(_Button("Add →", () => AddFields(preview: false)));
        middle.Children.Add(_Button("Add new →", () => AddFields(preview: true)));
        middle.Children.Add(_Button("← Remove", () =>
        {
            chooser.RemoveSelected();
            _Reselect(shown, chooser);
        }));
        middle.Children.Add(_Button("Up", () =>
        {
            chooser.Move(-1);
            _Reselect(shown, chooser);
        }));
        middle.Children.Add(_Button("Down", () =>
        {
            chooser.Move(1);
            _Reselect(shown, chooser);
        }));

        var ok = _Button("OK", () => Close(true));
        ok.IsDefault = true;
        var cancel = _Button("Cancel", () => Close(false));
        cancel.IsCancel = true;
        var footer = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Spacing = 8, Margin = new Thickness(0, 10, 0, 0), Children = { ok, cancel } };
        DockPanel.SetDock(footer, Dock.Bottom);

        var lists = new Grid { ColumnDefinitions = new ColumnDefinitions("*,*,Auto,*") };
        Grid.SetColumn(groups, 0);
        Grid.SetColumn(fields, 1);
        Grid.SetColumn(middle, 2);
        Grid.SetColumn(shown, 3);
        lists.Children.Add(groups);
        lists.Children.Add(fields);
        lists.Children.Add(middle);
        lists.Children.Add(shown);
        Content = new DockPanel { Margin = new Thickness(12), Children = { footer, lists } };
    }

    private static Button _Button(string text, Action click)
    {
        var button = new Button { Content = text, HorizontalAlignment = HorizontalAlignment.Stretch };
        button.Click += (_, _) => click();
        return button;
    }

    /// <summary>Shows the draft's selection again after the shown list was rebuilt.</summary>
    private static void _Reselect(ListBox shown, RenameListColumnChooserViewModel chooser)
    {
        IReadOnlyList<int> indices = chooser.SelectedIndices;
        shown.Selection.Clear();
        foreach (int index in indices)
        {
            shown.Selection.Select(index);
        }
    }
}
