using System.Text.Json.Serialization;

namespace Zenterel.Filters.Audio;

/// <summary>One audio field's template and whether it is written only where the field is empty.</summary>
public sealed record AudioTagStringFieldOptions(
    [property: JsonPropertyName("text")] string Text = "",
    [property: JsonPropertyName("onlyIfEmpty")] bool OnlyIfEmpty = false);

/// <summary>
/// The Audio Tag Setter's fields; a null field is left alone. TrackText and DiscText are written verbatim (for
/// example "3/12") after TrackNumber and DiscNumber, so they win when both are set.
/// </summary>
public sealed record AudioTagSetterOptions(
    [property: JsonPropertyName("artist")] AudioTagStringFieldOptions? Artist,
    [property: JsonPropertyName("albumArtist")] AudioTagStringFieldOptions? AlbumArtist,
    [property: JsonPropertyName("title")] AudioTagStringFieldOptions? Title,
    [property: JsonPropertyName("album")] AudioTagStringFieldOptions? Album,
    [property: JsonPropertyName("genre")] AudioTagStringFieldOptions? Genre,
    [property: JsonPropertyName("comment")] AudioTagStringFieldOptions? Comment,
    [property: JsonPropertyName("publisher")] AudioTagStringFieldOptions? Publisher,
    [property: JsonPropertyName("copyright")] AudioTagStringFieldOptions? Copyright,
    [property: JsonPropertyName("composer")] AudioTagStringFieldOptions? Composer,
    [property: JsonPropertyName("conductor")] AudioTagStringFieldOptions? Conductor,
    [property: JsonPropertyName("language")] AudioTagStringFieldOptions? Language,
    [property: JsonPropertyName("year")] AudioTagStringFieldOptions? Year,
    [property: JsonPropertyName("bpm")] AudioTagStringFieldOptions? Bpm,
    [property: JsonPropertyName("trackNumber")] AudioTagStringFieldOptions? TrackNumber,
    [property: JsonPropertyName("discNumber")] AudioTagStringFieldOptions? DiscNumber,
    [property: JsonPropertyName("trackText")] AudioTagStringFieldOptions? TrackText,
    [property: JsonPropertyName("discText")] AudioTagStringFieldOptions? DiscText,
    [property: JsonPropertyName("autoIncrementTrackNumber")] bool AutoIncrementTrackNumber);
