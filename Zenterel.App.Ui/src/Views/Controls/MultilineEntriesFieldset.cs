/*
 * Adds no template of its own: the constructor binds Tip to the header tooltip that FieldsetGroup
 * already shows, and binds Hint to the tooltip of the whole control.
 */
using Avalonia;
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.Controls;

/// <summary>A fieldset around a multi-line entries box: <see cref="Tip"/> on the header, <see cref="Hint"/> under the box.</summary>
public class MultilineEntriesFieldset : FieldsetGroup
{
  public static readonly StyledProperty<string?> HintProperty =
    AvaloniaProperty.Register<MultilineEntriesFieldset, string?>(nameof(Hint));

  public static readonly StyledProperty<object?> TipProperty =
    AvaloniaProperty.Register<MultilineEntriesFieldset, object?>(nameof(Tip));

  public string? Hint
  {
    get => GetValue(HintProperty);
    set => SetValue(HintProperty, value);
  }

  public object? Tip
  {
    get => GetValue(TipProperty);
    set => SetValue(TipProperty, value);
  }

  protected override Type StyleKeyOverride => typeof(FieldsetGroup);

  public MultilineEntriesFieldset()
  {
    // Bindings from one property of this control to another, made once here, so Tip and Hint can
    // be set in markup at any time.
    this[!HeaderToolTipProperty] = this[!TipProperty];
    this[!ToolTip.TipProperty] = this[!HintProperty];
  }
}
