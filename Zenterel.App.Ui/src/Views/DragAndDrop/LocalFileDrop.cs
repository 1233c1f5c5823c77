using Avalonia.Input;
using Avalonia.Platform.Storage;

namespace Zenterel.App.Ui.Views.DragAndDrop;

/// <summary>Files dropped from the desktop's file manager: whether a drag carries any, and their local paths.</summary>
public static class LocalFileDrop
{
    public static bool HasFiles(DragEventArgs e) => e.DataTransfer.Contains(DataFormat.File);

    /// <summary>The dropped items that have a local path, in drop order.</summary>
    public static IReadOnlyList<string> ReadLocalPaths(DragEventArgs e) =>
        [.. (e.DataTransfer.TryGetFiles() ?? []).Select(item => item.TryGetLocalPath()).OfType<string>()];
}
