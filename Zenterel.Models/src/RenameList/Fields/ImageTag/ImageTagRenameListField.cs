/*
 * Wraps one image-tag catalog entry as a rename-list column. The constructor derives the metadata
 * requirement from the entry's kind, and Resolve and CompareForSort branch on that same kind.
 * Date-taken values are read from the overlay together with the EXIF date taken, ratings are
 * compared through the parsed 64-bit integer comparer, and every other kind uses the generic
 * overlay lookup and the base comparison.
 */
using Zenterel.Models.Media;
using Zenterel.Models.Rename;
using Zenterel.Models.Tags.Image;

namespace Zenterel.Models.RenameList.Fields.ImageTag;

internal sealed class ImageTagRenameListField : RenameListField
{
    public ImageTagField Field { get; }

    /// <summary>
    /// Kept so that Resolve and CompareForSort can branch on the entry's kind after construction.
    /// </summary>
    private readonly ImageTagFieldInfo catalogField;

    public ImageTagRenameListField(ImageTagFieldInfo catalogField, int defaultWidth)
        : base(ImageTagRenameListFields.Group, ImageTagRenameListFields.GroupPath, catalogField.Key, catalogField.Label,
            defaultWidth, isWriteSupported: true, isSortable: true, _MetadataRequirement(catalogField),
            new Zenterel.Models.Filters.ImageTagFieldTarget(catalogField.Field), catalogField.Tip)
    {
        Field = catalogField.Field;
        this.catalogField = catalogField;
    }

    public override string Resolve(FileMeta meta)
    {
        if (catalogField.Kind == ImageTagFieldKind.DateTaken)
        {
            return DateTimeValueDisplay.FormatColumn(
                DateTakenOverlayRead.TryGet(meta.ImageTagOverlay, meta.Exif?.DateTaken));
        }

        return ImageTagFieldValues.GetField(meta.ImageTagOverlay, Field, null);
    }

    public override int CompareForSort(FileMeta left, FileMeta right)
    {
        if (catalogField.Kind == ImageTagFieldKind.DateTaken)
        {
            // A file with no date taken becomes the type's default value through ??, so it sorts
            // at the minimum end instead of failing.
            var leftValue = DateTakenOverlayRead.TryGet(left.ImageTagOverlay, left.Exif?.DateTaken) ?? default;
            var rightValue = DateTakenOverlayRead.TryGet(right.ImageTagOverlay, right.Exif?.DateTaken) ?? default;
            return RenameListFieldSortCompare.DateTime(leftValue, rightValue);
        }

        if (catalogField.Kind == ImageTagFieldKind.Rating)
        {
            // Compares the resolved display strings through the parsed 64-bit integer comparer,
            // not the base comparison.
            return RenameListFieldSortCompare.ParsedInt64(Resolve(left), Resolve(right));
        }

        return base.CompareForSort(left, right);
    }

    private static RenameListMetadataRequirement _MetadataRequirement(ImageTagFieldInfo catalogField)
    {
        var required = RenameListMetadataRequirement.ImageTags;
        if (catalogField.Kind == ImageTagFieldKind.DateTaken)
        {
            // Date-taken columns also need image properties, because Resolve and CompareForSort
            // read meta.Exif?.DateTaken as well as the overlay.
            required |= RenameListMetadataRequirement.ImageProperties;
        }

        return required;
    }
}
