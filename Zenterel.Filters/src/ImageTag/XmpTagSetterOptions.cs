using System.Text.Json.Serialization;

namespace Zenterel.Filters.ImageTag;

/// <summary>Persisted configuration for the XMP/XML tag setter filter.</summary>
public sealed record XmpTagSetterOptions(
    [property: JsonPropertyName("title")]
    ImageTagStringFieldOptions? Title = null,
    [property: JsonPropertyName("creator")]
    ImageTagStringFieldOptions? Creator = null,
    [property: JsonPropertyName("keywords")]
    ImageTagStringFieldOptions? Keywords = null,
    [property: JsonPropertyName("comment")]
    ImageTagStringFieldOptions? Comment = null,
    [property: JsonPropertyName("copyright")]
    ImageTagStringFieldOptions? Copyright = null,
    [property: JsonPropertyName("dateTaken")]
    ImageTagStringFieldOptions? DateTaken = null,
    [property: JsonPropertyName("rating")]
    ImageTagStringFieldOptions? Rating = null);
