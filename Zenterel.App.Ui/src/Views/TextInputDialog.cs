/*
 * Asks for one line of text in a fixed-width, non-resizable window centred on its owner, and
 * closes with the trimmed text, or with null when Cancel is pressed or the text is blank.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;

namespace Zenterel.App.Ui.Views;

/// <summary>A small modal box asking for one line of text; ShowDialog&lt;string?&gt; yields the trimmed text, or null on Cancel/blank.</summary>
public class TextInputDialog : Window
{
  public TextInputDialog(string title, string prompt, string defaultValue = "")
  {
    Title = title;
    Width = 420;
    SizeToContent = SizeToContent.Height;
    CanResize = false;
    ShowInTaskbar = false;
    WindowStartupLocation = WindowStartupLocation.CenterOwner;
    var input = new TextBox { Name = "InputBox", Text = defaultValue };
    var ok = new Button { Content = "OK", IsDefault = true, Classes = { "message-dialog-footer" } };
    var cancel = new Button { Content = "Cancel", IsCancel = true, Classes = { "message-dialog-footer" } };
    // OK responds to Enter (IsDefault) and Cancel to Escape (IsCancel); "  a b  " closes with "a
    // b", while "   " closes with null.
    ok.Click += (_, _) => Close(string.IsNullOrWhiteSpace(input.Text) ? null : input.Text.Trim());
    cancel.Click += (_, _) => Close(null);
    Content = new StackPanel
    {
      Margin = new Thickness(14),
      Spacing = 10,
      Children =
      {
        new TextBlock { Text = prompt, TextWrapping = TextWrapping.Wrap },
        input,
        new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, HorizontalAlignment = HorizontalAlignment.Right, Children = { ok, cancel } },
      },
    };
    // Focus moves to the text box once the window opens, so the user can type at once.
    Opened += (_, _) => input.Focus();
    ModalDialogKeyboard.Attach(this);
  }
}
