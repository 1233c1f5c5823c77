using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Zenterel.Models;
using Zenterel.Engine.Update;
using Zenterel.Models.Config;

namespace Zenterel.Engine.Config;

/// <summary>
/// The program's settings: one JSON file (default <see cref="DefaultFilePath"/>) read at start-up by the desktop app
/// and the command-line program; every part reads the live values through the static members.
/// </summary>
public static class ConfigStore
{
    public const string FileName = "config.json";

    internal static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        Converters = { new JsonStringEnumConverter() },
    };

    private static ConfigFile s_file = new();

    /// <summary>The file the settings were loaded from and are saved to.</summary>
    public static string FilePath { get; private set; } = DefaultFilePath;

    public static string DefaultFilePath => Path.Combine(EngineDataPaths.Root(), FileName);

    public static AppOptions Options => s_file.Options;

    public static FileListSettings? FileList => s_file.FileList;

    public static LogOptions Log => s_file.Log;

    public static UpdateSettings Update => s_file.Update;

    /// <summary>Per-filter saved defaults, keyed by <c>BaseFilter.Type</c> (read through FilterDefaultsStore).</summary>
    internal static Dictionary<string, JsonObject> FilterDefaults => s_file.FilterDefaults;

    /// <summary>Reads <paramref name="path"/> (null: the default file); a missing file gives the defaults.</summary>
    public static void Load(string? path)
    {
        FilePath = path.IsBlankPath() ? DefaultFilePath : Path.GetFullPath(path!);
        if (!File.Exists(FilePath))
        {
            s_file = new ConfigFile();
            return;
        }

        try
        {
            s_file = JsonSerializer.Deserialize<ConfigFile>(File.ReadAllText(FilePath), JsonOptions) ?? new ConfigFile();
        }
        catch (JsonException ex)
        {
            throw new UserException($"The settings file {FilePath} is not valid JSON: {ex.Message}");
        }
    }

    /// <summary>Writes the current settings when <paramref name="path"/> (null: the default file) does not exist yet.</summary>
    public static void EnsureDefaultFile(string? path)
    {
        string target = path.IsBlankPath() ? DefaultFilePath : Path.GetFullPath(path!);
        if (!File.Exists(target))
        {
            _Write(target);
        }
    }

    public static void Save() => _Write(FilePath);

    /// <summary>The remembered File List state; created on first use.</summary>
    public static FileListSettings EnsureFileList() => s_file.FileList ??= new FileListSettings();

    /// <summary>Back to the defaults (the file is written on the next <see cref="Save"/>).</summary>
    public static void Reset() => s_file = new ConfigFile();

    private static void _Write(string target)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(target)!);
        File.WriteAllText(target, JsonSerializer.Serialize(s_file, JsonOptions));
    }

    private static bool IsBlankPath(this string? path) => string.IsNullOrWhiteSpace(path);

    private sealed class ConfigFile
    {
        public AppOptions Options { get; set; } = new();

        public FileListSettings? FileList { get; set; }

        public LogOptions Log { get; set; } = new();

        public UpdateSettings Update { get; set; } = new();

        public Dictionary<string, JsonObject> FilterDefaults { get; set; } = new(StringComparer.Ordinal);
    }
}

/// <summary>Where the engine keeps its files: a "portable" folder beside the program when there is one, else the roaming folder.</summary>
public static class EngineDataPaths
{
    public const string PortableFolderName = "portable";

    /// <summary>Set by tests (and by nothing else) to keep every file under one temp folder.</summary>
    internal static string? RootOverride { get; set; }

    public static string PortableRoot => Path.Combine(AppContext.BaseDirectory, PortableFolderName);

    public static bool IsPortable => Directory.Exists(PortableRoot);

    public static string Root() => RootOverride ?? (IsPortable ? PortableRoot : AppDataPaths.RoamingRoot());
}

public enum RenameLogRetention
{
    Disabled,
    Limited,
    Unlimited,
}

public sealed class AppOptions
{
    public int UiScalePercent { get; set; } = 100;
    public bool RememberWindowState { get; set; } = true;
    public bool RememberLastFolder { get; set; } = true;
    public bool IncludeHidden { get; set; }
    public bool DoubleClickAddsToRenameList { get; set; }
    public RenameListAddMode AddMode { get; set; } = RenameListAddMode.NoSubdirectories;

    /// <summary>"Subfolders": go into the subfolders of an added folder.</summary>
    public bool AddFolderContents { get; set; }

    /// <summary>Names matching these masks are not added from folders.</summary>
    public List<string> ExcludeMasks { get; set; } = [];
    public bool ExcludeMasksEnabled { get; set; } = true;
    public bool RememberColumnWidths { get; set; } = true;
    public bool UseFixedWidthFont { get; set; }
    public bool ShowGroupNamesInHeaders { get; set; } = true;
    public List<ConfirmationKind> SuppressedConfirmations { get; set; } = [];
    public RenameLogRetention RenameLogRetention { get; set; } = RenameLogRetention.Unlimited;
    public int RenameLogLimitedCount { get; set; } = 10;
    public string GeoNamesBaseUrl { get; set; } = "http://api.geonames.org";
    public string GeoNamesUsername { get; set; } = string.Empty;
    public string GeoNamesLanguage { get; set; } = "en";
}

public sealed class FileListSettings
{
    public string? LastOpenedDirectory { get; set; }
    public string? Mask { get; set; }
}

public sealed class LogOptions
{
    public string FileOutputTemplate { get; set; } =
        "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}";
    public string ConsoleOutputTemplate { get; set; } = "[{Level:u3}] {Message:lj}{NewLine}{Exception}";
    public int RetainedFileCountLimit { get; set; } = 10;
}
