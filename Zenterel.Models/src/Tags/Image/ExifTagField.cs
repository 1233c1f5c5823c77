/*
 * Describes one EXIF field's key, tag type, value kind, UI text, integer bounds and number style.
 */
namespace Zenterel.Models.Tags.Image;

public sealed record ExifTagField(
    string Key,
    int TiffTagType,
    ExifTagFieldKind Kind,
    string Label,
    string Tip,
    int IntegerMin = 0,
    int IntegerMax = 0,
    ExifCameraNumberStyle CameraNumberStyle = ExifCameraNumberStyle.None);
