/*
 * Creates its own OK and Cancel buttons and ties OK's content and enabled state to styled
 * properties. Either button closes the Window that hosts the footer, with true or false, as the
 * result of ShowDialog<bool>. OK is the default button for Enter, and Cancel is the cancel button
 * for Escape. OnPropertyChanged keeps OK's tooltip in step with its enabled state.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;

namespace Zenterel.App.Ui.Views.Controls;

/// <summary>
/// The OK / Cancel row of a modal dialog, right-aligned. OK closes the owning window with
/// <c>true</c>, Cancel (or Escape) with <c>false</c>.
/// </summary>
public class ModalOkCancelFooter : StackPanel
{
  public static readonly StyledProperty<object?> AcceptContentProperty =
    AvaloniaProperty.Register<ModalOkCancelFooter, object?>(nameof(AcceptContent), "OK");

  public static readonly StyledProperty<bool> IsAcceptEnabledProperty =
    AvaloniaProperty.Register<ModalOkCancelFooter, bool>(nameof(IsAcceptEnabled), true);

  public static readonly StyledProperty<string?> AcceptDisabledTipProperty =
    AvaloniaProperty.Register<ModalOkCancelFooter, string?>(nameof(AcceptDisabledTip));

  public ModalOkCancelFooter()
  {
    Orientation = Orientation.Horizontal;
    HorizontalAlignment = HorizontalAlignment.Right;
    AcceptButton = new Button { IsDefault = true, Classes = { "message-dialog-footer" } };
    AcceptButton[!ContentControl.ContentProperty] = this[!AcceptContentProperty];
    AcceptButton[!IsEnabledProperty] = this[!IsAcceptEnabledProperty];
    CancelButton = new Button { Content = "Cancel", IsCancel = true, Classes = { "message-dialog-footer" } };
    // If the footer's top level is not a Window, the click does nothing.
    AcceptButton.Click += (_, _) => (TopLevel.GetTopLevel(this) as Window)?.Close(true);
    CancelButton.Click += (_, _) => (TopLevel.GetTopLevel(this) as Window)?.Close(false);
    Children.Add(AcceptButton);
    Children.Add(CancelButton);
    // Disabled controls show no tooltip unless ShowOnDisabled is set, so without this the disabled
    // tip could never appear.
    ToolTip.SetShowOnDisabled(AcceptButton, true);
  }

  public Button AcceptButton { get; }

  public Button CancelButton { get; }

  public object? AcceptContent
  {
    get => GetValue(AcceptContentProperty);
    set => SetValue(AcceptContentProperty, value);
  }

  public bool IsAcceptEnabled
  {
    get => GetValue(IsAcceptEnabledProperty);
    set => SetValue(IsAcceptEnabledProperty, value);
  }

  /// <summary>Shown as the OK button's tip while it is disabled.</summary>
  public string? AcceptDisabledTip
  {
    get => GetValue(AcceptDisabledTipProperty);
    set => SetValue(AcceptDisabledTipProperty, value);
  }

  protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
  {
    base.OnPropertyChanged(change);
    // Either property can change the tip, so both are watched. For example, with IsAcceptEnabled
    // false and a tip of "Enter a name", that text shows; setting IsAcceptEnabled to true clears
    // the tip to null.
    if (change.Property == IsAcceptEnabledProperty || change.Property == AcceptDisabledTipProperty)
      ToolTip.SetTip(AcceptButton, IsAcceptEnabled ? null : AcceptDisabledTip);
  }
}
