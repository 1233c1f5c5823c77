using System.Text.Json.Serialization;

namespace Zenterel.Models.Filters;

public sealed record XmpFieldTarget : FilterTarget, IImageOverlayFilterTarget {
    public XmpFieldTarget(string Field) => fieldName = OverlayTargetKeys.Canonical(Field, MetadataDecoder.XmpKeys);

    private readonly string fieldName;
    [JsonPropertyName("field")]
    public string Field {
        get => fieldName;
        init => fieldName = OverlayTargetKeys.Canonical(value, MetadataDecoder.XmpKeys);
    }

    public void Deconstruct(out string Field) => Field = this.Field;
}
