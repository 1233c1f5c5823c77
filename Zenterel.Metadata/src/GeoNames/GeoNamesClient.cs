/*
 * Finds the nearest place to a position by building a query URI from the base address,
 * coordinates, user name, language and optional radius. It sends a synchronous GET through a
 * shared HttpClient and parses the JSON answer. Language comes from the argument, then the static
 * ConfiguredLanguage, then the default. Answers are cached per instance and never evicted. Network
 * failures become IOException, and service error objects become InvalidOperationException.
 */
using System.Collections.Concurrent;
using System.Globalization;
using System.Text.Json;

using Zenterel.Models.Media;
using Zenterel.Utils;

namespace Zenterel.Metadata.GeoNames;

/// <summary>
/// Finds the populated place nearest to a GPS position with the GeoNames web service
/// (<c>GET {base}findNearbyPlaceNameJSON?lat=..&amp;lng=..&amp;username=..&amp;lang=..</c>). Answers are cached per
/// rounded position and language (<see cref="GeoNamesCacheKey"/>).
/// </summary>
public sealed class GeoNamesClient : IGeoNamesLookup
{
    /// <summary>
    /// One HttpClient serves every instance. A request taking longer than 15 seconds throws
    /// TaskCanceledException, which _Get rethrows as IOException.
    /// </summary>
    private static readonly HttpClient s_http = new() { Timeout = TimeSpan.FromSeconds(15) };
    /// <summary>
    /// The cache belongs to one instance. Two concurrent lookups of the same key can both call the
    /// service, and the later write wins.
    /// </summary>
    private readonly ConcurrentDictionary<string, GeoNamesInfo> _cache = new(StringComparer.Ordinal);

    /// <param name="baseAddress">The service root (setting); default <see cref="GeoNamesDefaults.BaseAddress"/>.</param>
    /// <param name="userName">The GeoNames account name sent as <c>username</c> (setting).</param>
    public GeoNamesClient(string? baseAddress = null, string? userName = null)
    {
        string root = baseAddress.TrimmedOrNull() ?? GeoNamesDefaults.BaseAddress;
        BaseAddress = new Uri(root.EndsWith('/') ? root : root + "/", UriKind.Absolute);
        // A blank user name becomes null, which the request sends as an empty username.
        UserName = userName.TrimmedOrNull();
    }

    /// <summary>The language set in the options; the engine config feeds it.</summary>
    public static string? ConfiguredLanguage { get; set; }

    public Uri BaseAddress { get; }

    public string? UserName { get; }

    /// <summary>The language sent when a lookup names none: the configured one, else <see cref="GeoNamesDefaults.Language"/>.</summary>
    public static string EffectiveLanguage() => ConfiguredLanguage.TrimmedOrNull() ?? GeoNamesDefaults.Language;

    /// <exception cref="InvalidOperationException">The service answered with an error (e.g. a missing user name).</exception>
    /// <exception cref="IOException">The service could not be reached.</exception>
    public GeoNamesInfo FindNearby(double latitude, double longitude, double? radiusKm, string? language)
    {
        string lang = language.TrimmedOrNull() ?? EffectiveLanguage();
        // The radius is appended to the key, so one position queried with radius 5 and without a
        // radius is cached twice: once with "|5" and once without it.
        string key = GeoNamesCacheKey.Create(latitude, longitude, lang)
            + (radiusKm is { } r ? "|" + r.ToString(CultureInfo.InvariantCulture) : "");
        if (_cache.TryGetValue(key, out GeoNamesInfo? cached))
        {
            return cached;
        }

        // Errors throw before the cache write, so failures are retried on the next call. An empty
        // answer is cached like any other.
        GeoNamesInfo info = _Parse(_Get(_RequestUri(latitude, longitude, radiusKm, lang)));
        _cache[key] = info;
        return info;
    }

    private Uri _RequestUri(double latitude, double longitude, double? radiusKm, string lang)
    {
        // "R" with the invariant culture gives round-trip text with a '.' decimal separator; for
        // example, 48.1 becomes "48.1".
        static string Number(double value) => value.ToString("R", CultureInfo.InvariantCulture);
        string query = $"findNearbyPlaceNameJSON?lat={Number(latitude)}&lng={Number(longitude)}"
            + $"&username={Uri.EscapeDataString(UserName ?? "")}&lang={Uri.EscapeDataString(lang)}"
            + (radiusKm is { } radius ? $"&radius={Number(radius)}" : "");
        return new Uri(BaseAddress, query);
    }

    private static byte[] _Get(Uri uri)
    {
        try
        {
            using HttpResponseMessage response = s_http.Send(new HttpRequestMessage(HttpMethod.Get, uri));
            using Stream body = response.Content.ReadAsStream();
            using MemoryStream buffer = new();
            body.CopyTo(buffer);
            return buffer.ToArray();
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException)
        {
            throw new IOException($"GeoNames could not be reached at {uri.GetLeftPart(UriPartial.Authority)}: {e.Message}", e);
        }
    }

    private static GeoNamesInfo _Parse(byte[] json)
    {
        using JsonDocument document = JsonDocument.Parse(json);
        JsonElement root = document.RootElement;
        if (root.TryGetProperty("status", out JsonElement status))
        {
            string message = status.TryGetProperty("message", out JsonElement m) ? m.GetString() ?? "" : "";
            // ToString accepts a status value given as either a JSON number or a string.
            string value = status.TryGetProperty("value", out JsonElement v) ? v.ToString() : "?";
            throw new InvalidOperationException($"GeoNames error {value}: {message}");
        }

        // A missing or empty geonames array yields an empty GeoNamesInfo instead of an error.
        if (!root.TryGetProperty("geonames", out JsonElement places) || places.GetArrayLength() == 0)
        {
            return new GeoNamesInfo();
        }

        JsonElement place = places[0];
        // ToString returns the raw text of strings and numbers alike, and blank text becomes null.
        string? Text(string name) => place.TryGetProperty(name, out JsonElement e) ? e.ToString().TrimmedOrNull() : null;
        return new GeoNamesInfo
        {
            PlaceName = Text("name") ?? Text("toponymName"),
            CountryName = Text("countryName"),
            CountryCode = Text("countryCode"),
            AdminName1 = Text("adminName1"),
            DistanceKm = double.TryParse(Text("distance"), NumberStyles.Float, CultureInfo.InvariantCulture, out double km) ? km : null,
        };
    }
}
