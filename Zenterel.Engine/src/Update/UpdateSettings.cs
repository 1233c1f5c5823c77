namespace Zenterel.Engine.Update;

/// <summary>The update check's settings (ConfigStore.Update); the feed address is a setting so runs and tests can point it at a local server.</summary>
public sealed class UpdateSettings
{
    public bool AutoCheck { get; set; }

    public string FeedUrl { get; set; } = "https://www.updates.example/zenterel/update.json";

    /// <summary>A version the user chose to skip ("Skip this version").</summary>
    public string? SkippedVersion { get; set; }

    public DateTime? LastCheckUtc { get; set; }
}
