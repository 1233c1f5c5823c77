using Zenterel.Models.Filters;

namespace Zenterel.Models.RenameList.Fields.Jpeg;

/// <summary>
/// Base class for every rename list field that takes its data from a
/// JPEG's EXIF / XMP / IPTC / GPS metadata.
/// </summary>
/// <param name="propertyKey">Catalog key — e.g. <c>"ExifDirectory*271"</c>, <c>"Gps:Latitude"</c>, <c>"Iptc:Keywords"</c>, <c>"XMP-dc:description-lang=en-US"</c>.</param>
/// <param name="displayName">Default list Name.</param>
/// <param name="defaultWidth">List-column default width.</param>
/// <param name="isWriteSupported">True when edits of the Preview cell are written back.</param>
/// <param name="metadataRequirement">What must be extracted before this field can resolve.</param>
/// <param name="writeTarget">Output slot for Set-gestures.</param>
/// <param name="tip">Optional help-doc URI passed through to the catalog item.</param>
internal abstract class JpegRenameListField(
    string propertyKey,
    string displayName,
    int? defaultWidth = 80,
    bool isWriteSupported = false,
    RenameListMetadataRequirement metadataRequirement = RenameListMetadataRequirement.ImageProperties,
    FilterTarget? writeTarget = null,
    string? tip = null)
    : RenameListField("Jpeg", @"Image\EXIF", propertyKey, displayName,
        defaultWidth: defaultWidth,
        isWriteSupported: isWriteSupported,
        isSortable: true,
        metadataRequirement: metadataRequirement,
        writeTarget: writeTarget,
        tip: tip);
