using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Media;

using Zenterel.App.Ui.ViewModels;

namespace Zenterel.App.Ui.Views;

/// <summary>Fills a TextBlock's inlines from a <see cref="StyledTextDisplay"/>.</summary>
public static class StyledTextInlines
{
  /// <summary>
  /// Replaces the inlines of <paramref name="target"/> with one Run per styled run. A run's
  /// foreground key is looked up from <paramref name="owner"/>'s resources (theme-aware).
  /// </summary>
  public static void Apply(Control owner, TextBlock target, StyledTextDisplay? display)
  {
    var inlines = target.Inlines ??= new InlineCollection();
    inlines.Clear();
    if (display is null)
      return;

    foreach (var styledRun in display.Runs)
    {
      var run = new Run(styledRun.Text);
      if (styledRun.FontWeight is { } weight)
        run.FontWeight = weight;
      if (!string.IsNullOrEmpty(styledRun.ForegroundResourceKey)
          && owner.TryFindResource(styledRun.ForegroundResourceKey, owner.ActualThemeVariant, out var brush)
          && brush is IBrush foreground)
        run.Foreground = foreground;
      inlines.Add(run);
    }
  }
}
