/*
 * Persists dialog geometry through UiSessionStore. Attach hooks a window's Opened and Closing
 * events under a key prefixed with "dialog.". WindowGeometryIo converts between a window and a
 * WindowGeometry value, and UiSessionPersistence uses it for the main window as well.
 */
using Avalonia;
using Avalonia.Controls;

namespace Zenterel.App.Ui.Services.Session;

/// <summary>What a dialog remembers between openings.</summary>
public enum DialogGeometryMode
{
  SizeAndPosition,
}

/// <summary>Remembers a dialog's size and position under a key: restored when it opens, saved when it closes.</summary>
public static class DialogSession
{
  public static void Attach(Window dialog, string key, DialogGeometryMode mode)
  {
    dialog.Opened += (_, _) =>
    {
      if (UiSessionStore.Get("dialog." + key) is { } geometry)
        WindowGeometryIo.Apply(dialog, geometry);
    };
    dialog.Closing += (_, _) => UiSessionStore.Set("dialog." + key, WindowGeometryIo.Capture(dialog));
  }
}

/// <summary>Reads and applies window geometry (position, size, maximized state).</summary>
internal static class WindowGeometryIo
{
  internal static WindowGeometry Capture(Window window)
  {
    // Bounds is used once the window has been laid out; before that, the requested Width and
    // Height stand in.
    var maximized = window.WindowState == WindowState.Maximized;
    return new WindowGeometry
    {
      X = window.Position.X,
      Y = window.Position.Y,
      HasPosition = true,
      Width = window.Bounds.Width > 0 ? window.Bounds.Width : window.Width,
      Height = window.Bounds.Height > 0 ? window.Bounds.Height : window.Height,
      Maximized = maximized,
    };
  }

  internal static void Apply(Window window, WindowGeometry geometry)
  {
    // A saved size is applied only to a resizable window, and only when it is positive and not
    // below the minimum. For example, with MinWidth 400, a saved width of 300 leaves the default
    // width.
    if (geometry.Width >= window.MinWidth && geometry.Width > 0 && window.CanResize)
      window.Width = geometry.Width;
    if (geometry.Height >= window.MinHeight && geometry.Height > 0 && window.CanResize)
      window.Height = geometry.Height;
    if (geometry.HasPosition)
    {
      // The Manual start location keeps Avalonia from replacing the restored position.
      window.WindowStartupLocation = WindowStartupLocation.Manual;
      window.Position = new PixelPoint(geometry.X, geometry.Y);
    }
    if (geometry.Maximized)
      window.WindowState = WindowState.Maximized;
  }
}
