using Zenterel.Models.Filters;
using Zenterel.Models.Media;
using Zenterel.Models.Rename;

namespace Zenterel.Models.RenameList.Fields.Jpeg;

/// <summary>
/// Typed rename list field backed by one of the <see cref="ExifPropertyField"/> enum
/// values — the camera file identity slots (Make / CameraFolderNumber / CameraFileNumber).
/// Resolved values come from EXIF data via
/// <see cref="ExifDataFormatting.Format"/>.
/// </summary>
/// <remarks>
/// <see cref="CatalogPropertyKey"/> maps the enum back to its catalog string key.
/// </remarks>
/// <param name="propertyKey">Catalog key.</param>
/// <param name="displayName">Default list Name.</param>
/// <param name="field">The Exif catalog enum. Tells <see cref="Resolve"/>
/// which value to format.</param>
/// <param name="defaultWidth">List-column default width.</param>
/// <param name="tip">Optional help-doc URI.</param>
internal sealed class JpegExifCameraRenameListField(
    string propertyKey,
    string displayName,
    ExifPropertyField field,
    int? defaultWidth = 80,
    string? tip = null)
    : JpegRenameListField(propertyKey, displayName, defaultWidth, writeTarget: null, tip: tip)
{
    public ExifPropertyField Field { get; } = field;

    /// <summary>
    /// Map an <see cref="ExifPropertyField"/> to the catalog string key.
    /// </summary>
    /// <param name="cameraField">Source value.</param>
    /// <returns>Key string suitable for catalog use.</returns>
    /// <exception cref="System.Diagnostics.UnreachableException">
    /// The value isn't one of the camera identity fields (DateTime / Exposure / etc.).
    /// </exception>
    internal static string CatalogPropertyKey(ExifPropertyField cameraField) => cameraField switch
    {
        ExifPropertyField.Make => "ExifDirectory*271",
        ExifPropertyField.CameraFolderNumber => "CameraFolderNumber",
        ExifPropertyField.CameraFileNumber => "CameraFileNumber",
        _ => throw new System.Diagnostics.UnreachableException()
    };

    public override string Resolve(FileMeta meta) => ExifDataFormatting.Format(meta.Exif, Field);
}
