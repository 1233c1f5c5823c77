using System.Text.Json.Serialization;

namespace Zenterel.Filters.ImageTag;

/// <summary>Persisted configuration for the PNG tag setter filter.</summary>
public sealed record PngTagSetterOptions(
    [property: JsonPropertyName("title")]
    ImageTagStringFieldOptions? Title = null,
    [property: JsonPropertyName("author")]
    ImageTagStringFieldOptions? Author = null,
    [property: JsonPropertyName("copyright")]
    ImageTagStringFieldOptions? Copyright = null,
    [property: JsonPropertyName("comment")]
    ImageTagStringFieldOptions? Comment = null,
    [property: JsonPropertyName("dateTaken")]
    ImageTagStringFieldOptions? DateTaken = null);
