using System.Globalization;
using System.Runtime.CompilerServices;

namespace Zenterel.Metadata.GeoNames;

/// <summary>
/// Cache key for GeoNames reverse-geocode keyed by the caller's effective language list.
/// </summary>
public static class GeoNamesCacheKey
{
    /// <summary>
    /// Builds a stable key from coordinates rounded to 4 decimals (~11 m) and the exact
    /// language string sent to GeoNames. Use the same <see
    /// cref="GeoNamesClient.EffectiveLanguage"/> here and for the HTTP request.
    /// </summary>
    public static string Create(double latitude, double longitude, string effectiveLanguage)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(effectiveLanguage);

        var lat = Math.Round(latitude, 4, MidpointRounding.AwayFromZero)
            .ToString("0.0000", CultureInfo.InvariantCulture);
        var lng = Math.Round(longitude, 4, MidpointRounding.AwayFromZero)
            .ToString("0.0000", CultureInfo.InvariantCulture);

        return string.Concat(lat, "|", lng, "|", effectiveLanguage.Trim());
    }
}
