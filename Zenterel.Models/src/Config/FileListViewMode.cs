namespace Zenterel.Models.Config;

/// <summary>The six ways the File List shows a folder (its context menu's "File List type").</summary>
public enum FileListViewMode
{
    LargeIcons,
    SmallIcons,
    Report,
    List,
    Tiles,
    Thumbnails,
}
