/*
 * Represents one editable JPEG EXIF tag as a column. The constructor sizes it by the tag kind,
 * requires both image tags and image properties, and sends writes to the tag key. Resolve formats
 * the value from overlay and EXIF data. CompareForSort looks the key up again and compares typed
 * values for the date, integer and rational kinds, and uses the base comparison otherwise.
 */
using Zenterel.Models.Rename;
using Zenterel.Models.Tags.Image;

namespace Zenterel.Models.RenameList.Fields.Jpeg;

/// <summary>Single JPEG EXIF field.</summary>
internal sealed class JpegExifEditableRenameListField : JpegRenameListField
{
    public string FieldKey { get; }

    /// <summary>
    /// Text tags get a width of 160 and all other kinds 80.
    /// </summary>
    public JpegExifEditableRenameListField(ExifTagField field)
        : base(field.Key, field.Label, defaultWidth: field.Kind == ExifTagFieldKind.Text ? 160 : 80, isWriteSupported: true,
            metadataRequirement: RenameListMetadataRequirement.ImageTags | RenameListMetadataRequirement.ImageProperties,
            writeTarget: new Zenterel.Models.Filters.ExifFieldTarget(field.Key), tip: field.Tip)
    {
        FieldKey = field.Key;
    }

    public override string Resolve(FileMeta meta) =>
        ExifTagFieldDisplay.Format(meta.ImageTagOverlay, meta.Exif, FieldKey);

    public override int CompareForSort(FileMeta left, FileMeta right)
    {
        // If the key is not in ExifTagFields, no kind is known, so the base comparison is used.
        if (!ExifTagFields.TryGet(FieldKey, out var info))
        {
            return base.CompareForSort(left, right);
        }

        switch (info.Kind)
        {
            case ExifTagFieldKind.DateTime:
            {
                // A missing date becomes the default value, so files without the tag sort together
                // at the minimum end.
                var leftValue = ExifTagFieldDisplay.GetDateTime(
                    left.ImageTagOverlay, left.Exif, FieldKey) ?? default;
                var rightValue = ExifTagFieldDisplay.GetDateTime(
                    right.ImageTagOverlay, right.Exif, FieldKey) ?? default;
                return RenameListFieldSortCompare.DateTime(leftValue, rightValue);
            }
            case ExifTagFieldKind.Integer:
            {
                // A missing integer counts as 0, so it sorts level with a real zero.
                var leftValue = ExifTagFieldDisplay.GetInteger(
                    left.ImageTagOverlay, left.Exif, FieldKey) ?? 0;
                var rightValue = ExifTagFieldDisplay.GetInteger(
                    right.ImageTagOverlay, right.Exif, FieldKey) ?? 0;
                return RenameListFieldSortCompare.Int32(leftValue, rightValue);
            }
            case ExifTagFieldKind.Rational:
            {
                // Rationals are converted to double before comparing, so 1/2 and 2/4 both become
                // 0.5 and compare equal. A missing value counts as 0.
                var leftValue = ExifTagFieldDisplay.GetRational(
                        left.ImageTagOverlay, left.Exif, FieldKey)?.ToDouble() ?? 0d;
                var rightValue = ExifTagFieldDisplay.GetRational(
                        right.ImageTagOverlay, right.Exif, FieldKey)?.ToDouble() ?? 0d;
                return RenameListFieldSortCompare.Double(leftValue, rightValue);
            }
            // Text and any other kind not listed above use the base comparison.
            default:
                return base.CompareForSort(left, right);
        }
    }
}
