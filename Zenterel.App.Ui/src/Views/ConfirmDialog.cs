using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Zenterel.Engine.Config;
using Zenterel.Models.Config;

namespace Zenterel.App.Ui.Views;

/// <summary>
/// A small modal question with an accept button and Cancel; ShowDialog&lt;bool&gt; yields true on accept. With a
/// <see cref="ConfirmationKind"/> it also shows "Keep showing this confirmation": accepted with it cleared, that kind
/// is not asked again (<see cref="ConfirmationPolicy"/>) until Options resets the confirmations.
/// </summary>
public class ConfirmDialog : Window
{
  /// <summary>Asks unless <paramref name="kind"/> is suppressed (then the answer is yes).</summary>
  public static Task<bool> AskAsync(Window owner, ConfirmationKind kind, string title, string message, string acceptText) =>
    ConfirmationPolicy.ShouldConfirm(kind) ? new ConfirmDialog(title, message, acceptText, kind).ShowDialog<bool>(owner) : Task.FromResult(true);

  public ConfirmDialog(string title, string message, string acceptText = "OK", ConfirmationKind? kind = null)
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
    var keepShowing = new CheckBox { Name = "KeepShowingCheckBox", Content = "Keep showing this confirmation", IsChecked = true, IsVisible = kind is not null };
    accept.Click += (_, _) =>
    {
      if (kind is { } suppressed && keepShowing.IsChecked == false)
      {
        ConfirmationPolicy.Suppress(suppressed);
        ConfigStore.Save();
      }

      Close(true);
    };
    cancel.Click += (_, _) => Close(false);
    Content = new StackPanel
    {
      Margin = new Thickness(14),
      Spacing = 14,
      Children =
      {
        new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap },
        keepShowing,
        new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, HorizontalAlignment = HorizontalAlignment.Right, Children = { accept, cancel } },
      },
    };
    ModalDialogKeyboard.Attach(this);
  }
}
