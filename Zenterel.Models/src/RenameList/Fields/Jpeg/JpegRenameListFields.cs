/*
 * Builds the fixed list of EXIF-backed Rename List columns: three camera identity columns, two GPS
 * coordinate columns, then one editable column for each entry of ExifTagFields.All, in that order.
 * RenameListFieldCatalog.All spreads this list between the image-tag and XMP columns, so the order
 * here is the order those columns keep there.
 */
using Zenterel.Models.Media;
using Zenterel.Models.RenameList.Fields.JpegGeo;
using Zenterel.Models.Tags.Image;

namespace Zenterel.Models.RenameList.Fields.Jpeg;

/// <summary>The EXIF columns: camera make and numbers, GPS position, and every editable EXIF field.</summary>
public static class JpegRenameListFields
{
    /// <summary>
    /// CatalogPropertyKey throws UnreachableException for anything other than Make,
    /// CameraFolderNumber or CameraFileNumber, so only those three may go through it here. The GPS
    /// pair derives its own key in JpegGeoCoordinateRenameListField.
    /// </summary>
    public static IReadOnlyList<RenameListField> All { get; } =
    [
        new JpegExifCameraRenameListField(
            JpegExifCameraRenameListField.CatalogPropertyKey(ExifPropertyField.Make), "Camera Make", ExifPropertyField.Make),
        new JpegExifCameraRenameListField(
            JpegExifCameraRenameListField.CatalogPropertyKey(ExifPropertyField.CameraFolderNumber), "Camera Folder Number",
            ExifPropertyField.CameraFolderNumber),
        new JpegExifCameraRenameListField(
            JpegExifCameraRenameListField.CatalogPropertyKey(ExifPropertyField.CameraFileNumber), "Camera File Number",
            ExifPropertyField.CameraFileNumber),
        new JpegGeoCoordinateRenameListField(ExifPropertyField.GpsLatitude, "GPS Latitude"),
        new JpegGeoCoordinateRenameListField(ExifPropertyField.GpsLongitude, "GPS Longitude"),
        .. ExifTagFields.All.Select(field => new JpegExifEditableRenameListField(field)),
    ];
}
