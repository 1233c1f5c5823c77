using Avalonia.Controls;
using Avalonia.Media;

namespace Zenterel.App.Ui.Views.GridColumnSizing;

/// <summary>
/// The chrome fonts as application resources: <c>AppChromeFont</c> (Inter, registered by
/// WithInterFont), <c>AppChromeFixedWidthFont</c> (the first installed monospace font of a list) and
/// <c>AppChromeFontSize</c>.
/// </summary>
public static class AppChromeFonts
{
  public const double AppChromeFontSize = 12.0;

  public static FontFamily AppChromeFamily { get; } = new("fonts:Inter#Inter, $Default");

  public static FontFamily AppChromeFixedWidthFamily { get; } =
    new("Cascadia Mono, Consolas, DejaVu Sans Mono, Liberation Mono, Noto Sans Mono, Courier New, monospace");

  public static void AddResources(IResourceDictionary resources)
  {
    resources["AppChromeFont"] = AppChromeFamily;
    resources["AppChromeFixedWidthFont"] = AppChromeFixedWidthFamily;
    resources["AppChromeFontSize"] = AppChromeFontSize;
  }
}
