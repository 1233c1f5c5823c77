/*
 * Tokens that each render a single EXIF property from the item's Original EXIF. Concrete classes
 * supply only a name and an ExifPropertyField. The base also reports a fixed rename-list column:
 * GPS latitude and longitude map to the "JpegGeo" group, and every other field maps to "Jpeg".
 */
using System.Collections.Generic;
using Zenterel.Models.Media;
using Zenterel.Models.Rename;
using Zenterel.Models.RenameList.Fields.Jpeg;
using Zenterel.Models.RenameList.Fields.JpegGeo;

namespace Zenterel.Filters.Formatting.Tokens.Image.Exif;

internal abstract class ExifPropertyTokenBase(IReadOnlyList<string> names, ExifPropertyField propertyField)
  : IFormatToken, IRenameListMappedFormatToken
{
  public IReadOnlyList<string> Names { get; } = names;

  /// <summary>
  /// Always returns true; only the group and the catalog helper that builds the key depend on the
  /// field.
  /// </summary>
  public bool TryGetFixedField(out string groupId, out string propertyKey)
  {
    // Latitude and longitude take their key from the geo coordinate field class, not the camera
    // one.
    if (propertyField is ExifPropertyField.GpsLatitude or ExifPropertyField.GpsLongitude)
    {
      groupId = "JpegGeo";
      propertyKey = JpegGeoCoordinateRenameListField.CatalogPropertyKey(propertyField);
      return true;
    }

    groupId = "Jpeg";
    propertyKey = JpegExifCameraRenameListField.CatalogPropertyKey(propertyField);
    return true;
  }

  public Formatter Compile(string? tokenArgs)
  {
    // Any argument is rejected here, so for example "exif-make:x" fails when compiled, not when
    // formatted.
    FormatOptionsParsing.RequireNoArgument(tokenArgs, FormatOptionsParsing.TokenDisplayName(this));
    return item =>
    {
      // This reads item.Original.Exif, unlike the overlay tokens, which read the Preview data, so
      // the properties must be loaded first.
      item.EnsureImagePropertiesLoaded();
      return ExifDataFormatting.Format(item.Original.Exif, propertyField);
    };
  }
}

[FormatTokenInfo(displayName: "Make", Description: "Camera manufacturer from EXIF", DefaultUsage: "exif-make")]
internal sealed class ExifMakeToken() : ExifPropertyTokenBase(["exif-make"], ExifPropertyField.Make);

/// <summary>
/// Through TryGetFixedField, this token and the longitude token map to the "JpegGeo" group.
/// </summary>
[FormatTokenInfo(
  displayName: "GPS Latitude",
  Description: "GPS latitude in decimal degrees",
  DefaultUsage: "exif-gps-lat")]
internal sealed class ExifGpsLatitudeToken() : ExifPropertyTokenBase(["exif-gps-lat"], ExifPropertyField.GpsLatitude);

[FormatTokenInfo(
  displayName: "GPS Longitude",
  Description: "GPS longitude in decimal degrees",
  DefaultUsage: "exif-gps-lon")]
internal sealed class ExifGpsLongitudeToken() : ExifPropertyTokenBase(["exif-gps-lon"], ExifPropertyField.GpsLongitude);

[FormatTokenInfo(
  displayName: "Camera Folder Number",
  Description: "Camera card folder number from MakerNote when present",
  DefaultUsage: "exif-camera-folder-number")]
internal sealed class ExifCameraFolderNumberToken()
  : ExifPropertyTokenBase(["exif-camera-folder-number"], ExifPropertyField.CameraFolderNumber);

/// <summary>
/// The field alone selects the value; any padding happens in ExifDataFormatting, not here.
/// </summary>
[FormatTokenInfo(
  displayName: "Camera File Number",
  Description: "Camera card file number from MakerNote when present (padded to four places)",
  DefaultUsage: "exif-camera-file-number")]
internal sealed class ExifCameraFileNumberToken()
  : ExifPropertyTokenBase(["exif-camera-file-number"], ExifPropertyField.CameraFileNumber);
