/*
 * Shows an EXIF GPS latitude or longitude as formatted text but sorts rows by the numeric
 * coordinate. The column key is derived from the enum value while the base constructor runs.
 */
using Zenterel.Models.Media;
using Zenterel.Models.Rename;
using Zenterel.Models.RenameList.Fields.Jpeg;

namespace Zenterel.Models.RenameList.Fields.JpegGeo;

/// <summary>GPS latitude or longitude from EXIF, in decimal degrees.</summary>
internal sealed class JpegGeoCoordinateRenameListField(ExifPropertyField field, string displayName)
    : JpegRenameListField(CatalogPropertyKey(field), displayName)
{
    /// <summary>
    /// Always GpsLatitude or GpsLongitude, because any other value throws in CatalogPropertyKey
    /// before construction finishes.
    /// </summary>
    public ExifPropertyField Field { get; } = field;

    internal static string CatalogPropertyKey(ExifPropertyField coordinate) => coordinate switch
    {
        ExifPropertyField.GpsLatitude => "GpsLatitude",
        ExifPropertyField.GpsLongitude => "GpsLongitude",
        _ => throw new System.Diagnostics.UnreachableException(),
    };

    /// <summary>
    /// Formatting is used only for display; CompareForSort does not use this text.
    /// </summary>
    public override string Resolve(FileMeta meta) => ExifDataFormatting.Format(meta.Exif, Field);

    /// <summary>
    /// A missing EXIF block or coordinate becomes double.MinValue, so rows without a position sort
    /// before every real one. For example, an absent value sorts before -33.9.
    /// </summary>
    public override int CompareForSort(FileMeta left, FileMeta right) =>
        RenameListFieldSortCompare.Double(_Value(left) ?? double.MinValue, _Value(right) ?? double.MinValue);

    /// <summary>
    /// Any field other than GpsLatitude reads longitude, which is safe only because the constructor
    /// admits just the two coordinates.
    /// </summary>
    private double? _Value(FileMeta meta) =>
        Field == ExifPropertyField.GpsLatitude ? meta.Exif?.GpsLatitude : meta.Exif?.GpsLongitude;
}
