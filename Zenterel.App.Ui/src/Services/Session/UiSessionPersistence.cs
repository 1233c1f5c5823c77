/*
 * Saves the main window's geometry, plus each pane grid's column and row sizes as strings, under
 * one session key. It restores them onto the window and onto the grids matched by their position
 * in the list.
 */
using System.Globalization;

using Avalonia.Controls;

namespace Zenterel.App.Ui.Services.Session;

/// <summary>Restores and saves the main window's geometry and the sizes of its pane grids.</summary>
public static class UiSessionPersistence
{
  private const string MainWindowKey = "mainWindow";

  /// <summary>Applies the saved layout, if any; a grid whose shape changed keeps its defaults.</summary>
  public static bool TryRestore(Window window, IReadOnlyList<Grid> paneGrids)
  {
    if (UiSessionStore.Get(MainWindowKey) is not { } geometry)
      return false;
    WindowGeometryIo.Apply(window, geometry);
    // Grids and saved entries are paired by index up to the shorter of the two lists. A save
    // without pane grids restores only the window.
    for (var index = 0; index < paneGrids.Count && index < (geometry.PaneGrids?.Count ?? 0); index++)
      _ApplyGrid(paneGrids[index], geometry.PaneGrids![index]);
    return true;
  }

  public static void Save(Window window, IReadOnlyList<Grid> paneGrids)
  {
    var geometry = WindowGeometryIo.Capture(window);
    geometry.PaneGrids = paneGrids.Select(_CaptureGrid).ToList();
    UiSessionStore.Set(MainWindowKey, geometry);
  }

  /// <summary>
  /// Columns come first, then rows, in one flat list; for example, two columns and one row give
  /// "200", "1*", "Auto".
  /// </summary>
  private static List<string> _CaptureGrid(Grid grid) =>
    grid.ColumnDefinitions.Select(column => _Format(column.Width))
        .Concat(grid.RowDefinitions.Select(row => _Format(row.Height)))
        .ToList();

  private static void _ApplyGrid(Grid grid, List<string> sizes)
  {
    // Restoring is all-or-nothing: a differing count, or any entry that fails to parse, leaves
    // every size of the grid unchanged.
    if (sizes.Count != grid.ColumnDefinitions.Count + grid.RowDefinitions.Count)
      return;
    var lengths = sizes.Select(_Parse).ToList();
    if (lengths.Any(length => length is null))
      return;
    for (var index = 0; index < grid.ColumnDefinitions.Count; index++)
      grid.ColumnDefinitions[index].Width = lengths[index]!.Value;
    for (var index = 0; index < grid.RowDefinitions.Count; index++)
      grid.RowDefinitions[index].Height = lengths[grid.ColumnDefinitions.Count + index]!.Value;
  }

  /// <summary>
  /// Uses round-trip formatting in the invariant culture, so a value such as 1.5 reads back the
  /// same under any locale. Pixel sizes are written with no suffix.
  /// </summary>
  private static string _Format(GridLength length) => length.GridUnitType switch
  {
    GridUnitType.Auto => "Auto",
    GridUnitType.Star => length.Value.ToString("R", CultureInfo.InvariantCulture) + "*",
    _ => length.Value.ToString("R", CultureInfo.InvariantCulture),
  };

  private static GridLength? _Parse(string text)
  {
    if (text == "Auto")
      return GridLength.Auto;
    var star = text.EndsWith('*');
    // Negative numbers and unparsable text give null, which makes _ApplyGrid skip the whole grid.
    if (!double.TryParse(star ? text[..^1] : text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) || value < 0)
      return null;
    return new GridLength(value, star ? GridUnitType.Star : GridUnitType.Pixel);
  }
}
