/*
 * Image overlay target naming one EXIF field; both the constructor and init pass the name through
 * OverlayTargetKeys.Canonical against ImageTagFieldKeys.ExifKeys.
 */
using System.Text.Json.Serialization;

namespace Zenterel.Models.Filters;

public sealed record ExifFieldTarget : FilterTarget, IImageOverlayFilterTarget {
    public ExifFieldTarget(string Field) => fieldName = OverlayTargetKeys.Canonical(Field, ImageTagFieldKeys.ExifKeys);

    private readonly string fieldName;
    /// <summary>
    /// Serialized in JSON under the lower-case name "field", whichever entry path sets it.
    /// </summary>
    [JsonPropertyName("field")]
    public string Field {
        get => fieldName;
        init => fieldName = OverlayTargetKeys.Canonical(value, ImageTagFieldKeys.ExifKeys);
    }

    public void Deconstruct(out string Field) => Field = this.Field;
}
