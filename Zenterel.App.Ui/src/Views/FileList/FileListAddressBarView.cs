/*
 * Lays out a DockPanel with Up on the left, Refresh on the right and the path box filling the
 * rest. The commands, CanGoUp and CurrentPath are bound by name to the inherited DataContext,
 * which is expected to be a FileListViewModel. The box shows CurrentPath one way; a typed path
 * reaches the view model only on Enter, and Escape puts back the current path.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Zenterel.App.Ui.ViewModels.FileList;

namespace Zenterel.App.Ui.Views.FileList;

/// <summary>The File List's address bar: Up, the folder path (type a path and press Enter to go there) and Refresh.</summary>
public sealed class FileListAddressBarView : UserControl
{
  private readonly TextBox _pathBox;

  public FileListAddressBarView()
  {
    var upButton = new Button { Content = "↑", Padding = new Thickness(8, 2), VerticalAlignment = VerticalAlignment.Stretch };
    // Resolved against the inherited DataContext; with no FileListViewModel, the binding leaves
    // the button without a command.
    upButton.Bind(Button.CommandProperty, new Binding(nameof(FileListViewModel.GoUpCommand)));
    upButton.Bind(IsEnabledProperty, new Binding(nameof(FileListViewModel.CanGoUp)));
    ToolTip.SetTip(upButton, "Go up one folder");
    AutomationProperties.SetAutomationId(upButton, "ui.file-list-up");
    DockPanel.SetDock(upButton, Dock.Left);

    var refreshButton = new Button { Content = "⟳", Padding = new Thickness(8, 2), VerticalAlignment = VerticalAlignment.Stretch };
    refreshButton.Bind(Button.CommandProperty, new Binding(nameof(FileListViewModel.RefreshCommand)));
    ToolTip.SetTip(refreshButton, "Refresh");
    AutomationProperties.SetAutomationId(refreshButton, "ui.file-list-refresh");
    DockPanel.SetDock(refreshButton, Dock.Right);

    _pathBox = new TextBox { Margin = new Thickness(4, 0), VerticalContentAlignment = VerticalAlignment.Center };
    // Because the binding is OneWay, typing never writes to CurrentPath, and any change to
    // CurrentPath replaces what is in the box.
    _pathBox.Bind(TextBox.TextProperty, new Binding(nameof(FileListViewModel.CurrentPath)) { Mode = BindingMode.OneWay });
    _pathBox.KeyDown += _OnPathKeyDown;
    AutomationProperties.SetName(_pathBox, "Folder");
    AutomationProperties.SetAutomationId(_pathBox, "ui.file-list-path");

    var dock = new DockPanel { Margin = new Thickness(4, 4, 4, 0) };
    dock.Children.Add(upButton);
    dock.Children.Add(refreshButton);
    // The docked buttons are added before the box because DockPanel fills the remaining space with
    // its last child.
    dock.Children.Add(_pathBox);
    Content = dock;
  }

  private void _OnPathKeyDown(object? sender, KeyEventArgs e)
  {
    // Without a FileListViewModel, Enter and Escape are left unhandled.
    if (DataContext is not FileListViewModel vm)
      return;
    if (e.Key == Key.Enter)
    {
      // Marked handled so that parent handlers, such as a default or cancel button, do not also
      // act on the key.
      e.Handled = true;
      vm.NavigateCommand.Execute(_pathBox.Text);
    }
    else if (e.Key == Key.Escape)
    {
      e.Handled = true;
      // SetCurrentValue replaces the typed text but keeps the OneWay binding in place, so later
      // CurrentPath changes still show.
      _pathBox.SetCurrentValue(TextBox.TextProperty, vm.CurrentPath);
    }
  }
}
