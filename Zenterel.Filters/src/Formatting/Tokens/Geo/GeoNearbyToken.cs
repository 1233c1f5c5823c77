namespace Zenterel.Filters.Formatting.Tokens.Geo;

/// <summary>
/// Name of the nearest place to the photo's GPS position (GeoNames lookup attached to the item); the optional
/// argument is the language of the name (<c>geo-nearby:de</c>). "" for an image without GPS.
/// </summary>
[FormatTokenInfo("Nearby Place", "Image\\Geo", "Nearest place name to the photo's GPS position", "geo-nearby")]
internal sealed class GeoNearbyToken : IFormatToken
{
    public IReadOnlyList<string> Names { get; } = ["geo-nearby"];

    public Formatter Compile(string tokenArgs)
    {
        string? language = string.IsNullOrWhiteSpace(tokenArgs) ? null : tokenArgs.Trim();
        return item => item.EnsureGeoNamesLoaded(null, language).PlaceName ?? string.Empty;
    }
}
