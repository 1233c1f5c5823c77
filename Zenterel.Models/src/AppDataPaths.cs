namespace Zenterel.Models;

/// <summary>Where the program keeps its per-user files (config, presets, logs, licence).</summary>
public static class AppDataPaths
{
    /// <summary>The per-user roaming folder of the program (Windows: %APPDATA%\Zenterel; Linux: ~/.config/Zenterel).</summary>
    public static string RoamingRoot() =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "Zenterel");
}
