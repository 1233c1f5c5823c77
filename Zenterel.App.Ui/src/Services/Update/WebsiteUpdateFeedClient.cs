/*
 * Fetches a JSON update feed over HTTP and picks one channel's version string from it: latest for
 * prerelease, latestStable otherwise. Request failures, non-success status codes, timeouts and
 * unusable bodies are logged and become null, while cancellation requested by the caller is not
 * caught. Parsing is a separate static method, so it also works on a body obtained elsewhere.
 */
using System.Net.Http;
using System.Text.Json;
using Serilog;

namespace Zenterel.App.Ui.Services.Update;

/// <summary>
/// Reads the website update feed (update.json) and extracts latest / latestStable.
/// </summary>
public sealed class WebsiteUpdateFeedClient
{
    private readonly string _UpdateFeedUrl;

    private readonly HttpClient _http;

    /// <param name="updateFeedUrl">The feed address (engine config: Update.FeedUrl).</param>
    public WebsiteUpdateFeedClient(HttpClient http, string updateFeedUrl)
    {
        ArgumentNullException.ThrowIfNull(http);
        _http = http;
        _UpdateFeedUrl = updateFeedUrl;
    }

    /// <returns>Semantic version string, or <c>null</c> on failure or missing property.</returns>
    public async Task<string?> GetChannelVersionAsync(bool isPrerelease, CancellationToken cancellationToken = default)
    {
        string json;
        try
        {
            using var response =
                await _http.GetAsync(_UpdateFeedUrl, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                Log.Warning("Website update feed returned HTTP {StatusCode}.", (int)response.StatusCode);
                return null;
            }

            json = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            Log.Warning(ex, "Website update feed request failed.");
            return null;
        }
        catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
        {
            Log.Warning("Website update feed request timed out.");
            return null;
        }

        // A null here covers both malformed JSON and a missing or unusable property, so a single
        // warning names the expected property.
        var version = TryParseChannelVersion(json, isPrerelease);
        if (version is null)
        {
            var propertyName = isPrerelease ? "latest" : "latestStable";
            Log.Warning("Website update feed JSON missing usable {Property} (or invalid body).", propertyName);
            return null;
        }

        return version;
    }

    /// <summary>
    /// Parses update.json and returns <c>latest</c> or <c>latestStable</c> using case-insensitive keys when needed.
    /// </summary>
    public static string? TryParseChannelVersion(string json, bool isPrerelease)
    {
        if (string.IsNullOrWhiteSpace(json))
            return null;

        try
        {
            // The document is disposed because it holds pooled buffers; invalid JSON throws
            // JsonException, which is caught below.
            using var doc = JsonDocument.Parse(json);
            var root = doc.RootElement;
            // An array or scalar root has no properties to search, so it yields null.
            if (root.ValueKind != JsonValueKind.Object)
                return null;

            var property = isPrerelease ? "latest" : "latestStable";
            return _TryGetStringProperty(root, property, out var value) ? value : null;
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// Takes the first property whose name matches ignoring case, e.g. {"LATEST": " 1.2.0 "} gives
    /// 1.2.0 for prerelease. A match that is not a non-blank string ends the search with false, so
    /// later properties with the same name are never tried.
    /// </summary>
    private static bool _TryGetStringProperty(JsonElement root, string propertyName, out string value)
    {
        // The out value stays empty whenever the method returns false.
        value = string.Empty;

        foreach (var prop in root.EnumerateObject())
        {
            if (!string.Equals(prop.Name, propertyName, StringComparison.OrdinalIgnoreCase))
                continue;

            if (prop.Value.ValueKind is JsonValueKind.Undefined or JsonValueKind.Null)
                return false;

            if (prop.Value.ValueKind != JsonValueKind.String)
                return false;

            var raw = prop.Value.GetString();
            if (string.IsNullOrWhiteSpace(raw))
                return false;

            value = raw.Trim();
            return true;
        }

        return false;
    }
}
