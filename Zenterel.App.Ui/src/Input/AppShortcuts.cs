/*
 * Holds the app's shared key gestures as static instances, so menus that display a shortcut and
 * panes that handle it use the same KeyGesture objects.
 */
using Avalonia.Input;

namespace Zenterel.App.Ui.Input;

/// <summary>Keyboard shortcuts shown in menus and handled by the panes (the File List's keys).</summary>
public static class AppShortcuts
{
    public static KeyGesture ShowProperties { get; } = new(Key.Enter, KeyModifiers.Alt);
    public static KeyGesture FileListCut { get; } = new(Key.X, KeyModifiers.Control);
    public static KeyGesture FileListCopy { get; } = new(Key.C, KeyModifiers.Control);
    public static KeyGesture FileListPaste { get; } = new(Key.V, KeyModifiers.Control);
    public static KeyGesture FileListDelete { get; } = new(Key.Delete);
    /// <summary>
    /// The view gestures use Ctrl+Shift with the top-row digit keys, not the numeric keypad.
    /// Thumbnails takes 1, and digit 3 has no gesture here.
    /// </summary>
    public static KeyGesture ViewLargeIcons { get; } = new(Key.D2, KeyModifiers.Control | KeyModifiers.Shift);
    public static KeyGesture ViewSmallIcons { get; } = new(Key.D4, KeyModifiers.Control | KeyModifiers.Shift);
    public static KeyGesture ViewList { get; } = new(Key.D5, KeyModifiers.Control | KeyModifiers.Shift);
    public static KeyGesture ViewReport { get; } = new(Key.D6, KeyModifiers.Control | KeyModifiers.Shift);
    public static KeyGesture ViewTiles { get; } = new(Key.D7, KeyModifiers.Control | KeyModifiers.Shift);
    public static KeyGesture ViewThumbnails { get; } = new(Key.D1, KeyModifiers.Control | KeyModifiers.Shift);
}
