using System.Text.Json;

using Serilog;

using Zenterel.Engine.Config;

namespace Zenterel.App.Ui.Services.Session;

/// <summary>Saved geometry of one window: position, size, maximized, and the pane grids' row/column sizes.</summary>
internal sealed class WindowGeometry
{
  public int X { get; set; }
  public int Y { get; set; }
  public double Width { get; set; }
  public double Height { get; set; }
  public bool Maximized { get; set; }
  public bool HasPosition { get; set; }
  /// <summary>Per pane grid: its column sizes then its row sizes, each as "value*" or "value" (pixels) or "Auto".</summary>
  public List<List<string>>? PaneGrids { get; set; }
}

/// <summary>The UI session file (<c>ui-session.json</c> beside the config): window and dialog geometry by key.</summary>
internal static class UiSessionStore
{
  private static Dictionary<string, WindowGeometry>? _cache;

  internal static string FilePath => Path.Combine(EngineDataPaths.Root(), "ui-session.json");

  internal static WindowGeometry? Get(string key) =>
    _Load().TryGetValue(key, out var geometry) ? geometry : null;

  internal static void Set(string key, WindowGeometry geometry)
  {
    var all = _Load();
    all[key] = geometry;
    try
    {
      Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
      File.WriteAllText(FilePath, JsonSerializer.Serialize(all, new JsonSerializerOptions { WriteIndented = true }));
    }
    catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
    {
      Log.Warning(ex, "Could not save the UI session to {Path}.", FilePath);
    }
  }

  private static Dictionary<string, WindowGeometry> _Load()
  {
    if (_cache is not null)
      return _cache;
    _cache = new Dictionary<string, WindowGeometry>(StringComparer.Ordinal);
    try
    {
      if (File.Exists(FilePath))
        _cache = JsonSerializer.Deserialize<Dictionary<string, WindowGeometry>>(File.ReadAllText(FilePath)) ?? _cache;
    }
    catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or JsonException)
    {
      Log.Warning(ex, "Could not read the UI session from {Path}; starting with defaults.", FilePath);
    }

    return _cache;
  }
}
