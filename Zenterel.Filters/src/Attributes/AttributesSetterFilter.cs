using System.Text.Json.Serialization;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Attributes;

public sealed record AttributesSetterOptions(
    [property: JsonPropertyName("readOnly")] AttributeTriState ReadOnly,
    [property: JsonPropertyName("hidden")] AttributeTriState Hidden,
    [property: JsonPropertyName("archive")] AttributeTriState Archive,
    [property: JsonPropertyName("system")] AttributeTriState System);

/// <summary>
/// Sets, clears or keeps each attribute bit of the preview. The commit writes them with File.SetAttributes, which on
/// Linux turns read-only into the file's write permission and ignores the other bits.
/// </summary>
[FilterPalette(FilterGroup.Attributes, "Attributes Setter")]
public sealed record AttributesSetterFilter(AttributesSetterOptions Options) : BaseFilter, IFixedApplyToFilter
{
    public AttributesSetterFilter()
        : this(new AttributesSetterOptions(
            AttributeTriState.Keep, AttributeTriState.Keep, AttributeTriState.Keep, AttributeTriState.Keep))
    {
    }

    public override string Type => "AttributesSetter";

    public string FixedApplyToLabel => "Attributes";

    protected internal override void ApplyCore(RenameItem item)
    {
        // Normal is only valid alone: drop it while editing and put it back when no bit is left.
        FileAttributes attributes = item.Preview.Attributes & ~FileAttributes.Normal;
        attributes = _Apply(attributes, FileAttributes.ReadOnly, Options.ReadOnly);
        attributes = _Apply(attributes, FileAttributes.Hidden, Options.Hidden);
        attributes = _Apply(attributes, FileAttributes.Archive, Options.Archive);
        attributes = _Apply(attributes, FileAttributes.System, Options.System);
        item.Preview.Attributes = attributes == 0 ? FileAttributes.Normal : attributes;
    }

    private static FileAttributes _Apply(FileAttributes attributes, FileAttributes bit, AttributeTriState state) => state switch
    {
        AttributeTriState.Set => attributes | bit,
        AttributeTriState.Clear => attributes & ~bit,
        _ => attributes,
    };
}
