using Zenterel.Utils;

namespace Zenterel.Engine.ConsoleCommand;

/// <summary>
/// Resolves a "File List by folder path + filename mask" pair into a single command-line source
/// token for the timeline console command builder. Default mask <c>"*"</c> means the bare folder
/// (no wildcard suffix); a custom mask appends as <c>folder\mask</c>.
/// </summary>
public static class ConsoleCommandSources
{
    /// <returns>
    /// <c>null</c> when <paramref name="folderPath"/> is empty / whitespace; otherwise the trimmed
    /// folder when <paramref name="mask"/> is empty / <c>*</c>; otherwise
    /// <c>System.IO.Path.Combine(folder, mask)</c>.
    /// </returns>
    public static string? FromFileList(string? folderPath, string? mask)
    {
        var folder = folderPath.TrimmedOrNull();
        if (folder is null)
            return null;

        var trimmedMask = mask.TrimmedOrNull();
        // Only an exact "*" means the bare folder. "*.*" is still appended.
        if (trimmedMask is null || trimmedMask == "*")
            return folder;

        // For example, ("C:\Scan", "*.jpg") gives C:\Scan\*.jpg. A rooted mask replaces the folder
        // entirely, because Path.Combine discards earlier parts.
        return Path.Combine(folder, trimmedMask);
    }
}
