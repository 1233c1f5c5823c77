// Stand-in for the public GeoNames web service (api.geonames.org), for runs and tests without network.
// It listens on http://127.0.0.1:<port>/ only (port from the first argument, default 8095) and serves
// GET /findNearbyPlaceNameJSON?lat=..&lng=..&username=..[&lang=..][&radius=..][&maxRows=..][&style=..]
// by computing haversine distances (km) to the places in places.json, nearest first.
// Errors use the GeoNames JSON exception shape {"status":{"message":"..","value":N}} with HTTP 200,
// as the real service does: 10 = missing username, 14 = invalid parameter. An unknown path gets 404 and value 23.
// Run from /work/main: dotnet run --project stubs/geonames -- 8095
using System.Globalization;
using System.Net;
using System.Text.Encodings.Web;
using System.Text.Json;

int port = 8095;
if (args.Length > 0 && (!int.TryParse(args[0], NumberStyles.None, CultureInfo.InvariantCulture, out port) || port is < 1 or > 65535))
{
    Console.Error.WriteLine($"usage: GeoNamesStub [port]   (bad port '{args[0]}')");
    return 2;
}

string dataPath = Path.Combine(AppContext.BaseDirectory, "places.json");
PlaceList data = PlaceList.Load(dataPath);

using var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; listener.Stop(); };
Console.WriteLine($"GeoNames stand-in listening on http://127.0.0.1:{port}/ ({data.Places.Count} places from {dataPath})");

while (listener.IsListening)
{
    HttpListenerContext context;
    try
    {
        context = await listener.GetContextAsync();
    }
    catch (Exception e) when (e is HttpListenerException or ObjectDisposedException or InvalidOperationException)
    {
        break;
    }

    _ = Task.Run(() => NearbyService.Handle(context, data));
}

return 0;

/// <summary>One populated place of the stand-in list.</summary>
internal sealed record Place(
    long GeonameId,
    string Name,
    double Lat,
    double Lng,
    string CountryCode,
    string AdminName1,
    string AdminCode1,
    string Fcode,
    long Population,
    IReadOnlyDictionary<string, string> Names);

/// <summary>The places and per-language country names read from places.json.</summary>
internal sealed class PlaceList
{
    public required IReadOnlyList<Place> Places { get; init; }
    public required IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> Countries { get; init; }

    public static PlaceList Load(string path)
    {
        using var doc = JsonDocument.Parse(
            File.ReadAllText(path),
            new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
        JsonElement root = doc.RootElement;

        var countries = new Dictionary<string, IReadOnlyDictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        foreach (JsonProperty country in root.GetProperty("countries").EnumerateObject())
            countries[country.Name] = ReadNames(country.Value);

        var places = new List<Place>();
        foreach (JsonElement p in root.GetProperty("places").EnumerateArray())
        {
            places.Add(new Place(
                p.GetProperty("geonameId").GetInt64(),
                p.GetProperty("name").GetString()!,
                p.GetProperty("lat").GetDouble(),
                p.GetProperty("lng").GetDouble(),
                p.GetProperty("countryCode").GetString()!,
                p.GetProperty("adminName1").GetString()!,
                p.GetProperty("adminCode1").GetString()!,
                p.GetProperty("fcode").GetString()!,
                p.GetProperty("population").GetInt64(),
                p.TryGetProperty("names", out JsonElement names) ? ReadNames(names) : new Dictionary<string, string>()));
        }

        return new PlaceList { Places = places, Countries = countries };
    }

    private static IReadOnlyDictionary<string, string> ReadNames(JsonElement obj)
    {
        var names = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (JsonProperty entry in obj.EnumerateObject())
            names[entry.Name] = entry.Value.GetString()!;
        return names;
    }
}

/// <summary>Answers findNearbyPlaceNameJSON the way the GeoNames service does, from the stand-in list.</summary>
internal static class NearbyService
{
    private const double EarthRadiusKm = 6371.0;

    private static readonly JsonWriterOptions WriterOptions = new()
    {
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };

    public static void Handle(HttpListenerContext context, PlaceList data)
    {
        HttpListenerRequest request = context.Request;
        int httpStatus = 200;
        string summary;
        byte[] body;
        try
        {
            string path = request.Url?.AbsolutePath ?? "/";
            if (!string.Equals(path.TrimEnd('/'), "/findNearbyPlaceNameJSON", StringComparison.Ordinal))
            {
                httpStatus = 404;
                body = Error($"the GeoNames stand-in does not serve {path}", 23);
                summary = "not served";
            }
            else
            {
                (body, summary) = FindNearby(request.QueryString, data);
            }
        }
        catch (Exception e)
        {
            httpStatus = 500;
            body = Error("stand-in failure: " + e.Message, 12);
            summary = "failure " + e.GetType().Name;
        }

        try
        {
            context.Response.StatusCode = httpStatus;
            context.Response.ContentType = "application/json;charset=UTF-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body);
            context.Response.Close();
        }
        catch (Exception e) when (e is HttpListenerException or IOException or ObjectDisposedException)
        {
            summary += " (client gone)";
        }

        Console.WriteLine($"{request.HttpMethod} {request.Url?.PathAndQuery} -> {httpStatus} {summary}");
    }

    private static (byte[] Body, string Summary) FindNearby(System.Collections.Specialized.NameValueCollection query, PlaceList data)
    {
        // The real service checks the account before anything else.
        if (string.IsNullOrWhiteSpace(query["username"]))
        {
            // Only a blank username is refused here and any other name is accepted, whereas the
            // GeoNames service also refuses a name that is not a registered account enabled for
            // its web services.
            return (Error("Please add a username to each call in order for geonames to be able to identify the calling application and count the credits usage.", 10),
                "error 10 (no username)");
        }

        if (!TryCoordinate(query["lat"], 90, out double lat) || !TryCoordinate(query["lng"], 180, out double lng))
            return (Error($"invalid lat/lng: lat={query["lat"]} lng={query["lng"]}", 14), "error 14 (lat/lng)");

        double? radiusKm = null;
        if (!string.IsNullOrWhiteSpace(query["radius"]))
        {
            if (!double.TryParse(query["radius"], NumberStyles.Float, CultureInfo.InvariantCulture, out double r) || r < 0 || !double.IsFinite(r))
                return (Error($"invalid radius: {query["radius"]}", 14), "error 14 (radius)");
            radiusKm = r;
        }

        // Without a radius only the closest place is wanted; with one, up to 10 places within it.
        int maxRows = radiusKm.HasValue ? 10 : 1;
        if (!string.IsNullOrWhiteSpace(query["maxRows"]))
        {
            if (!int.TryParse(query["maxRows"], NumberStyles.None, CultureInfo.InvariantCulture, out maxRows) || maxRows < 1)
                return (Error($"invalid maxRows: {query["maxRows"]}", 14), "error 14 (maxRows)");
        }

        // Only SHORT changes the output here. MEDIUM, LONG, FULL and any other value all get the
        // same field set, whereas the GeoNames service returns a different set of fields for each
        // style.
        bool shortStyle = string.Equals(query["style"]?.Trim(), "SHORT", StringComparison.OrdinalIgnoreCase);
        string? lang = string.IsNullOrWhiteSpace(query["lang"]) ? null : query["lang"]!.Trim();

        var hits = data.Places
            .Select(p => (Place: p, Km: HaversineKm(lat, lng, p.Lat, p.Lng)))
            .Where(h => !radiusKm.HasValue || h.Km <= radiusKm.Value)
            .OrderBy(h => h.Km)
            .Take(maxRows)
            .ToList();

        using var buffer = new MemoryStream();
        using (var w = new Utf8JsonWriter(buffer, WriterOptions))
        {
            w.WriteStartObject();
            w.WriteStartArray("geonames");
            foreach ((Place p, double km) in hits)
                WritePlace(w, p, km, lang, shortStyle, data);
            w.WriteEndArray();
            w.WriteEndObject();
        }

        string first = hits.Count > 0 ? $" nearest {hits[0].Place.Name} {hits[0].Km:0.###} km" : "";
        return (buffer.ToArray(), $"{hits.Count} place(s){first}");
    }

    private static void WritePlace(Utf8JsonWriter w, Place p, double km, string? lang, bool shortStyle, PlaceList data)
    {
        w.WriteStartObject();
        w.WriteString("toponymName", p.Name);
        w.WriteString("name", Localized(p.Names, lang) ?? p.Name);
        // GeoNames sends coordinates and distance as strings; distance is in km.
        w.WriteString("lat", p.Lat.ToString(CultureInfo.InvariantCulture));
        w.WriteString("lng", p.Lng.ToString(CultureInfo.InvariantCulture));
        w.WriteNumber("geonameId", p.GeonameId);
        w.WriteString("countryCode", p.CountryCode);
        w.WriteString("fcl", "P");
        w.WriteString("fcode", p.Fcode);
        w.WriteString("distance", km.ToString("0.#####", CultureInfo.InvariantCulture));
        if (!shortStyle)
        {
            data.Countries.TryGetValue(p.CountryCode, out IReadOnlyDictionary<string, string>? countryNames);
            w.WriteString("countryName", countryNames is null ? p.CountryCode : Localized(countryNames, lang) ?? Localized(countryNames, "en") ?? p.CountryCode);
            w.WriteString("adminName1", p.AdminName1);
            w.WriteString("adminCode1", p.AdminCode1);
            w.WriteNumber("population", p.Population);
            w.WriteString("fclName", "city, village,...");
            w.WriteString("fcodeName", FeatureCodeName(p.Fcode));
        }

        w.WriteEndObject();
    }

    /// <summary>The name for <paramref name="lang"/>: exact code first, then its primary subtag ("de-CH" gives "de").</summary>
    private static string? Localized(IReadOnlyDictionary<string, string> names, string? lang)
    {
        if (lang is null)
            return null;
        if (names.TryGetValue(lang, out string? exact))
            return exact;
        int dash = lang.IndexOfAny(['-', '_']);
        return dash > 0 && names.TryGetValue(lang[..dash], out string? primary) ? primary : null;
    }

    /// <summary>
    /// Only these three codes get names of their own here, and every other code, PPLX for one,
    /// falls back to "populated place". The GeoNames service gives each feature code its own name.
    /// </summary>
    private static string FeatureCodeName(string fcode) => fcode switch
    {
        "PPLC" => "capital of a political entity",
        "PPLA" => "seat of a first-order administrative division",
        "PPLA2" => "seat of a second-order administrative division",
        _ => "populated place",
    };

    private static bool TryCoordinate(string? text, double limit, out double value)
    {
        return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)
            && double.IsFinite(value)
            && Math.Abs(value) <= limit;
    }

    private static double HaversineKm(double lat1, double lng1, double lat2, double lng2)
    {
        double dLat = ToRadians(lat2 - lat1);
        double dLng = ToRadians(lng2 - lng1);
        double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
            + Math.Cos(ToRadians(lat1)) * Math.Cos(ToRadians(lat2)) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
        return 2 * EarthRadiusKm * Math.Asin(Math.Min(1.0, Math.Sqrt(a)));
    }

    private static double ToRadians(double degrees) => degrees * Math.PI / 180.0;

    private static byte[] Error(string message, int value)
    {
        using var buffer = new MemoryStream();
        using (var w = new Utf8JsonWriter(buffer, WriterOptions))
        {
            w.WriteStartObject();
            w.WriteStartObject("status");
            w.WriteString("message", message);
            w.WriteNumber("value", value);
            w.WriteEndObject();
            w.WriteEndObject();
        }

        return buffer.ToArray();
    }
}
