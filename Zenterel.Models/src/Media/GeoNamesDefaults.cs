namespace Zenterel.Models.Media;

/// <summary>Defaults of the GeoNames web-service settings.</summary>
public static class GeoNamesDefaults
{
    /// <summary>The public GeoNames web services; runs and tests point the setting at the loopback stand-in instead.</summary>
    public const string BaseAddress = "http://api.geonames.org/";

    /// <summary>The language asked for when none is configured.</summary>
    public const string Language = "en";

    /// <summary>Language codes offered in the options (GeoNames "lang"; "local" asks for the local name).</summary>
    public static IReadOnlyList<string> LanguageChoices { get; } =
        ["en", "de", "fr", "es", "it", "nl", "pt", "pl", "sv", "da", "fi", "no", "cs", "ru", "ja", "zh", "ko", "local"];
}
