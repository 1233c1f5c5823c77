using Zenterel.Models;

using Serilog;

namespace Zenterel.Engine.License;

/// <summary>
/// Minimal single-file store for the user-pasted <c>zenterel8.license.txt</c> blob. Read / save /
/// clear work inside the directory given to the constructor — the caller resolves the per-user
/// directory via <see cref="GetDefaultDirectoryPath"/> (SRP: the store itself never consults
/// OS environment variables other than through that one helper).
/// </summary>
public sealed class LicenseStore
{
    /// <summary>
    /// The file name inside the store directory; callers also use it in messages about the license
    /// file.
    /// </summary>
    public const string FileName = "zenterel8.license.txt";

    private readonly string _directoryPath;

    public LicenseStore(string directoryPath)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(directoryPath);
        // Trimmed so that stray spaces around a pasted directory path do not become part of
        // LicenseFilePath.
        _directoryPath = directoryPath.Trim();
    }

    public string LicenseFilePath => Path.Combine(_directoryPath, FileName);

    // Resolves the per-user roaming application-data folder where FileName is expected to live.
    public static string GetDefaultDirectoryPath() => AppDataPaths.RoamingRoot();

    /// <summary>
    /// Returns null when the file is missing, blank, or unreadable, so every failure reads the same
    /// as having no license.
    /// </summary>
    public string? TryLoadLicenseFile()
    {
        var path = LicenseFilePath;
        if (!File.Exists(path))
            return null;

        try
        {
            var text = File.ReadAllText(path);
            return string.IsNullOrWhiteSpace(text) ? null : text;
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Failed to read zenterel8.license.txt at {Path}; treating as Free.", path);
            return null;
        }
    }

    public void Save(string licenseFileText)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(licenseFileText);
        // Creates the directory first so the first save succeeds on a fresh profile. An existing
        // file is overwritten.
        Directory.CreateDirectory(_directoryPath);
        File.WriteAllText(LicenseFilePath, licenseFileText);
    }

    /// <summary>
    /// Does nothing when there is no license file.
    /// </summary>
    public void Clear()
    {
        var path = LicenseFilePath;
        if (!File.Exists(path))
            return;

        File.Delete(path);
    }
}
