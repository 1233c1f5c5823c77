using System.Text.Json.Serialization;

namespace Zenterel.Filters.ImageTag;

/// <summary>
/// Text and optional conditional write for one tag field.
/// <see cref="Text" /> may be blank; <see cref="OnlyIfEmpty" /> applies only when this field is configured.
/// </summary>
public sealed record ImageTagStringFieldOptions(
    [property: JsonPropertyName("text")]
    string Text = "",
    [property: JsonPropertyName("onlyIfEmpty")]
    bool OnlyIfEmpty = false);
