namespace Zenterel.Models.Config;

/// <summary>
/// What adding a folder puts in the Rename List: the Options' "Files inside" / "Folder itself" pair (only the three
/// combinations with at least one box ticked). The names follow the console command's flags
/// (ConsoleCommandBuilder): no flags = files inside only; <see cref="FilesOnly"/> = "--files no --folders yes".
/// </summary>
public enum RenameListAddMode
{
    /// <summary>Files inside the folder; no folder entries (the default).</summary>
    NoSubdirectories,

    /// <summary>The folder itself (and, with Subfolders, every subfolder), not the files inside.</summary>
    FilesOnly,

    /// <summary>Files inside and the folder itself.</summary>
    FilesAndFolders,
}

public static class RenameListAddModeExtensions
{
    public static bool IncludesFiles(this RenameListAddMode mode) => mode != RenameListAddMode.FilesOnly;

    public static bool IncludesFolders(this RenameListAddMode mode) => mode != RenameListAddMode.NoSubdirectories;

    /// <summary>The mode with one or both flags changed; null when neither files nor folders would be added.</summary>
    public static RenameListAddMode? WithIncludes(this RenameListAddMode mode, bool? includesFiles = null, bool? includesFolders = null)
    {
        bool files = includesFiles ?? mode.IncludesFiles();
        bool folders = includesFolders ?? mode.IncludesFolders();
        return (files, folders) switch
        {
            (true, false) => RenameListAddMode.NoSubdirectories,
            (false, true) => RenameListAddMode.FilesOnly,
            (true, true) => RenameListAddMode.FilesAndFolders,
            _ => null,
        };
    }
}
