using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;

namespace Zenterel.App.Ui.Views;

/// <summary>A small modal message box with one OK button.</summary>
public class OkMessageDialog : Window
{
  public OkMessageDialog(string title, string message)
  {
    Title = title;
    Width = 420;
    MinWidth = 320;
    SizeToContent = SizeToContent.Height;
    CanResize = false;
    ShowInTaskbar = false;
    WindowStartupLocation = WindowStartupLocation.CenterOwner;
    var ok = new Button
    {
      Content = "OK",
      IsDefault = true,
      IsCancel = true,
      HorizontalAlignment = HorizontalAlignment.Right,
      Classes = { "message-dialog-footer" },
    };
    ok.Click += (_, _) => Close();
    Content = new StackPanel
    {
      Margin = new Thickness(14),
      Spacing = 14,
      Children =
      {
        new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap },
        ok,
      },
    };
    ModalDialogKeyboard.Attach(this);
  }
}
