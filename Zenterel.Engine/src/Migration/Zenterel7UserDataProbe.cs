namespace Zenterel.Engine.Migration;

/// <summary>What the probe found in the previous version's user-data folder.</summary>
public sealed record Zenterel7UserDataProbeResult(string RootPath, IReadOnlyList<string> PresetFilePaths)
{
    public bool HasPresets => PresetFilePaths.Count > 0;
}

/// <summary>
/// Looks for the previous version's (ZENTEREL 7) user-data folder and the preset files (<c>*.mps</c>) in it.
/// The folder is taken to sit beside this version's per-user folder as "Zenterel 7" (a guess: its real location is not
/// recorded in the tree).
/// </summary>
public static class Zenterel7UserDataProbe
{
    public const string PresetFilePattern = "*.mps";

    /// <summary>The default place of the old user data: &lt;roaming app data&gt;/Zenterel 7.</summary>
    public static string DefaultRootPath() =>
        Path.Combine(Path.GetDirectoryName(Zenterel.Models.AppDataPaths.RoamingRoot())!, "Zenterel 7");

    /// <summary>Lists the <c>*.mps</c> files under <paramref name="rootPath"/> (default <see cref="DefaultRootPath"/>), in name order.</summary>
    public static Zenterel7UserDataProbeResult Probe(string? rootPath = null)
    {
        string root = rootPath ?? DefaultRootPath();
        if (!Directory.Exists(root))
        {
            return new Zenterel7UserDataProbeResult(root, []);
        }

        string[] files;
        try
        {
            files = Directory.GetFiles(root, PresetFilePattern, SearchOption.AllDirectories);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            files = [];
        }

        Array.Sort(files, StringComparer.OrdinalIgnoreCase);
        return new Zenterel7UserDataProbeResult(root, files);
    }
}
