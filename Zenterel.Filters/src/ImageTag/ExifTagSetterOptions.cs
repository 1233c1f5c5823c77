using System.Text.Json.Serialization;

namespace Zenterel.Filters.ImageTag;

/// <summary>Options for setting arbitrary EXIF tags. Null fields are left unchanged.</summary>
public sealed record ExifTagSetterOptions(
    [property: JsonPropertyName("artist")] ImageTagStringFieldOptions? Artist = null,
    [property: JsonPropertyName("copyright")] ImageTagStringFieldOptions? Copyright = null,
    [property: JsonPropertyName("dateTaken")] ImageTagStringFieldOptions? DateTaken = null,
    [property: JsonPropertyName("dateTime")] ImageTagStringFieldOptions? DateTime = null,
    [property: JsonPropertyName("dateTimeDigitized")] ImageTagStringFieldOptions? DateTimeDigitized = null,
    [property: JsonPropertyName("comment")] ImageTagStringFieldOptions? Comment = null,
    [property: JsonPropertyName("windowsTitle")] ImageTagStringFieldOptions? WindowsTitle = null,
    [property: JsonPropertyName("windowsSubject")] ImageTagStringFieldOptions? WindowsSubject = null,
    [property: JsonPropertyName("windowsAuthor")] ImageTagStringFieldOptions? WindowsAuthor = null,
    [property: JsonPropertyName("windowsKeywords")] ImageTagStringFieldOptions? WindowsKeywords = null,
    [property: JsonPropertyName("windowsComments")] ImageTagStringFieldOptions? WindowsComments = null,
    [property: JsonPropertyName("windowsRating")] ImageTagStringFieldOptions? WindowsRating = null,
    [property: JsonPropertyName("model")] ImageTagStringFieldOptions? Model = null,
    [property: JsonPropertyName("software")] ImageTagStringFieldOptions? Software = null,
    [property: JsonPropertyName("imageNumber")] ImageTagStringFieldOptions? ImageNumber = null,
    [property: JsonPropertyName("exposure")] ImageTagStringFieldOptions? Exposure = null,
    [property: JsonPropertyName("fNumber")] ImageTagStringFieldOptions? FNumber = null,
    [property: JsonPropertyName("iso")] ImageTagStringFieldOptions? Iso = null,
    [property: JsonPropertyName("focalLength")] ImageTagStringFieldOptions? FocalLength = null,
    [property: JsonPropertyName("focalLength35mm")] ImageTagStringFieldOptions? FocalLength35mm = null);
