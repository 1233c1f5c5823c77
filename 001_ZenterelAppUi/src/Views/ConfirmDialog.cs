using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;

namespace Zenterel.App.Ui.Views;

/// <summary>A small modal question with an accept button and Cancel; ShowDialog&lt;bool&gt; yields true on accept.</summary>
public class ConfirmDialog : Window
{
  public ConfirmDialog(string title, string message, string acceptText = "OK")
  {
    Title = title;
    Width = 440;
    MinWidth = 320;
    SizeToContent = SizeToContent.Height;
    CanResize = false;
    ShowInTaskbar = false;
    WindowStartupLocation = WindowStartupLocation.CenterOwner;
    var accept = new Button { Name = "AcceptButton", Content = acceptText, Classes = { "message-dialog-footer" } };
    var cancel = new Button { Name = "CancelButton", Content = "Cancel", IsDefault = true, IsCancel = true, Classes = { "message-dialog-footer" } };
    accept.Click += (_, _) => Close(true);
    cancel.Click += (_, _) => Close(false);
    Content = new StackPanel
    {
      Margin = new Thickness(14),
      Spacing = 14,
      Children =
      {
        new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap },
        new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, HorizontalAlignment = HorizontalAlignment.Right, Children = { accept, cancel } },
      },
    };
    ModalDialogKeyboard.Attach(this);
  }
}
