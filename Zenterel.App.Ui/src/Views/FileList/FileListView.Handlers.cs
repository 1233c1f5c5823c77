using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Styling;
using System.Windows.Input;
using Zenterel.App.Ui.Input;
using Zenterel.App.Ui.ViewModels.FileList;
using Zenterel.Models.Config;

namespace Zenterel.App.Ui.Views.FileList;

/// <summary>The File List view's constructor, its two host commands and its event handlers (layout: FileListView.axaml.cs).</summary>
public partial class FileListView : UserControl
{
  /// <summary>"Add selected" of the context menu; bound to the view model's AddSelectedCommand unless the host sets it.</summary>
  public static readonly StyledProperty<ICommand?> AddSelectedCommandProperty =
    AvaloniaProperty.Register<FileListView, ICommand?>(nameof(AddSelectedCommand));

  /// <summary>"Add all" of the context menu; bound to the view model's AddAllCommand unless the host sets it.</summary>
  public static readonly StyledProperty<ICommand?> AddAllCommandProperty =
    AvaloniaProperty.Register<FileListView, ICommand?>(nameof(AddAllCommand));

  public FileListView()
  {
    BuildLayout();
    Bind(AddSelectedCommandProperty, new Binding(nameof(FileListViewModel.AddSelectedCommand)));
    Bind(AddAllCommandProperty, new Binding(nameof(FileListViewModel.AddAllCommand)));
    // A mask picked from the history list applies at once, as Enter does for a typed one.
    if (NameScope.GetNameScope(this)?.Find<ComboBox>("MaskCombo") is { } maskCombo)
      maskCombo.SelectionChanged += (_, _) =>
      {
        if (maskCombo.SelectedItem is string mask && ViewModel is { } vm && mask != vm.Mask)
        {
          vm.MaskText = mask;
          _ = vm.ApplyMaskAsync();
        }
      };
  }

  public ICommand? AddSelectedCommand
  {
    get => GetValue(AddSelectedCommandProperty);
    set => SetValue(AddSelectedCommandProperty, value);
  }

  public ICommand? AddAllCommand
  {
    get => GetValue(AddAllCommandProperty);
    set => SetValue(AddAllCommandProperty, value);
  }

  private FileListViewModel? ViewModel => DataContext as FileListViewModel;

  private void OnMaskKeyDown(object? sender, KeyEventArgs e)
  {
    if (e.Key != Key.Enter || ViewModel is not { } vm)
      return;
    e.Handled = true;
    _ = vm.ApplyMaskAsync();
  }

  private void OnMaskLostFocus(object? sender, RoutedEventArgs e) => _ = ViewModel?.ApplyMaskAsync();

  private async void OnExcludeMasksClick(object? sender, RoutedEventArgs e)
  {
    if (ViewModel is not { } vm || TopLevel.GetTopLevel(this) is not Window owner)
      return;
    var dialogModel = vm.CreateExcludeMasksDialogViewModel();
    var accepted = await new ExcludeMasksDialog(dialogModel).ShowDialog<bool?>(owner);
    if (accepted == true)
      await vm.ApplyExcludeMasksAsync(dialogModel);
  }

  /// <summary>The view model sorts (folders first); the grid shows its order as it is.</summary>
  private void OnEntriesSorting(object? sender, DataGridColumnEventArgs e)
  {
    e.Handled = true;
    if (ViewModel is { } vm && e.Column.SortMemberPath is { Length: > 0 } path)
      vm.SortBy(path);
  }

  /// <summary>Keyboard focus goes to the report grid once it is shown, so the arrow keys work at once.</summary>
  private void OnReportGridLoaded(object? sender, RoutedEventArgs e)
  {
    if (sender is DataGrid { IsVisible: true } grid)
      grid.Focus();
  }

  private void OnEntriesDoubleTapped(object? sender, TappedEventArgs e)
  {
    if ((e.Source as StyledElement)?.DataContext is FileListEntry entry && ViewModel is { } vm)
    {
      e.Handled = true;
      _ = vm.ActivateAsync(entry);
    }
  }

  private void OnEntriesKeyDown(object? sender, KeyEventArgs e)
  {
    if (ViewModel is not { } vm)
      return;
    if (e.Key == Key.Enter && e.KeyModifiers == KeyModifiers.None)
    {
      if (vm.SelectedEntries.Count > 0)
        _ = vm.ActivateAsync(vm.SelectedEntries[0]);
    }
    else if (e.Key == Key.Back && e.KeyModifiers == KeyModifiers.None)
      vm.GoUpCommand.Execute(null);
    else if (e.Key == Key.F5)
      vm.RefreshCommand.Execute(null);
    else if (AppShortcuts.ShowProperties.Matches(e))
      vm.ShowPropertiesCommand.Execute(null);
    else if (AppShortcuts.FileListCut.Matches(e))
      vm.CutCommand.Execute(null);
    else if (AppShortcuts.FileListCopy.Matches(e))
      vm.CopyCommand.Execute(null);
    else if (AppShortcuts.FileListPaste.Matches(e))
      vm.PasteCommand.Execute(null);
    else if (AppShortcuts.FileListDelete.Matches(e))
      vm.DeleteCommand.Execute(null);
    else if (_ViewModeFor(e) is { } mode)
      vm.SetViewModeCommand.Execute(mode);
    else
      return;
    e.Handled = true;
  }

  private void OnEntriesSelectionChanged(object? sender, SelectionChangedEventArgs e)
  {
    if (ViewModel is not { } vm || !ReferenceEquals(e.Source, sender))
      return;
    var selected = sender switch
    {
      DataGrid grid => grid.SelectedItems,
      ListBox list => list.SelectedItems,
      _ => null,
    };
    vm.SelectedEntries = selected is null ? [] : [.. selected.OfType<FileListEntry>()];
  }

  private static FileListViewMode? _ViewModeFor(KeyEventArgs e) =>
    AppShortcuts.ViewLargeIcons.Matches(e) ? FileListViewMode.LargeIcons
    : AppShortcuts.ViewSmallIcons.Matches(e) ? FileListViewMode.SmallIcons
    : AppShortcuts.ViewReport.Matches(e) ? FileListViewMode.Report
    : AppShortcuts.ViewList.Matches(e) ? FileListViewMode.List
    : AppShortcuts.ViewTiles.Matches(e) ? FileListViewMode.Tiles
    : AppShortcuts.ViewThumbnails.Matches(e) ? FileListViewMode.Thumbnails
    : null;
}

/// <summary>Lets a style's read-only Setters list take a whole array in a collection initializer.</summary>
internal static class SetterListExtensions
{
  public static void Add(this IList<SetterBase> setters, IEnumerable<SetterBase> items)
  {
    foreach (var item in items)
      setters.Add(item);
  }
}
