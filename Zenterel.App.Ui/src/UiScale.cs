/*
 * Scales all window content by the configured UI percentage, limited to 100, 125 or 150. Register
 * stores the factor and attaches a handler for Window content changes only once. The handler wraps
 * new content in a scaling LayoutTransformControl and enlarges fixed window sizes. Content set
 * before Register runs stays unscaled.
 */
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Zenterel.Engine.Config;

namespace Zenterel.App.Ui;

// Scales every window of the UI by re-hosting its content in a LayoutTransformControl.
public static class UiScale {

  /// <summary>
  /// Flags a window whose sizes were already multiplied, so replacing its content later doesn't
  /// scale them twice.
  /// </summary>
  private static readonly AttachedProperty<bool> _FixedSizesScaledProperty =
      AvaloniaProperty.RegisterAttached<Window, bool>(
        "FixedSizesScaled", typeof(UiScale));

  public static IReadOnlyList<int> AllowedPercents { get; } = [ 100, 125, 150 ];

  static bool _handlerRegistered;
  static double _scaleFactor = 1.0;

  public static int NormalizePercent(int percent) {
    foreach (var allowedPercent in AllowedPercents)
      if (allowedPercent == percent) return percent;

    return UiScaleConstants.DefaultPercent;
  }

  public static void Register() {
    // Recomputed on every call, e.g. 125 gives 1.25, though the handler attaches once.
    _scaleFactor = NormalizePercent(ConfigStore.Options.UiScalePercent) / 100d;

    if (_handlerRegistered) return;
    _handlerRegistered = true;
    Window.ContentProperty.Changed.AddClassHandler<Window>(_OnWindowContentChanged);
  }

  static void _OnWindowContentChanged(Window window, AvaloniaPropertyChangedEventArgs args) {
    if (_scaleFactor == 1.0) return;
    // Ignoring a LayoutTransformControl stops the handler from re-wrapping its own assignment
    // below.
    if (args.NewValue is not Control control
      || control is LayoutTransformControl) return;

    _ScaleFixedWindowSizes(window, _scaleFactor);
    // Detaches the control from the window before it becomes the wrapper's child; this null
    // re-enters the handler, which returns early.
    window.Content = null;

    window.Content = new LayoutTransformControl {
      LayoutTransform = new ScaleTransform(_scaleFactor, _scaleFactor),
      Child = control,
    };
  }

  static void _ScaleFixedWindowSizes(Window window, double factor) {
    if (window.GetValue(_FixedSizesScaledProperty)) return;
    window.SetValue(_FixedSizesScaledProperty, true);

    // NaN (unset) or infinite sizes stay as they are.
    if (_IsFinite(window.Width)) window.Width *= factor;
    if (_IsFinite(window.Height)) window.Height *= factor;
    if (_IsFinite(window.MinWidth)) window.MinWidth *= factor;
    if (_IsFinite(window.MinHeight)) window.MinHeight *= factor;
  }

  static bool _IsFinite(double value) => !double.IsNaN(value) && !double.IsInfinity(value);
}
