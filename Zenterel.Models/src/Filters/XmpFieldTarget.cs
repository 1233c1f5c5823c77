/*
 * Image overlay target naming one XMP field; both the constructor and init pass the name through
 * OverlayTargetKeys.Canonical against ImageTagFieldKeys.XmpKeys.
 */
using System.Text.Json.Serialization;

namespace Zenterel.Models.Filters;

public sealed record XmpFieldTarget : FilterTarget, IImageOverlayFilterTarget {
    public XmpFieldTarget(string Field) => fieldName = OverlayTargetKeys.Canonical(Field, ImageTagFieldKeys.XmpKeys);

    private readonly string fieldName;
    /// <summary>
    /// The JSON name "field" matches the EXIF target's shape.
    /// </summary>
    [JsonPropertyName("field")]
    public string Field {
        get => fieldName;
        init => fieldName = OverlayTargetKeys.Canonical(value, ImageTagFieldKeys.XmpKeys);
    }

    public void Deconstruct(out string Field) => Field = this.Field;
}
