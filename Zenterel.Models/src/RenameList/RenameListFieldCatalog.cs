/*
 * Joins every format's column list into one list and indexes it by (GroupId, PropertyKey), so a
 * RenameListFieldKey can be turned back into its field. Lookups ignore IsPreview, because one
 * field serves both the Original and the Preview side. Only CompareForSort uses IsPreview, to
 * choose which metadata of each row to compare.
 */
using Zenterel.Models.Rename;
using Zenterel.Models.RenameList.Fields.GifComment;
using Zenterel.Models.RenameList.Fields.ImageTag;
using Zenterel.Models.RenameList.Fields.Jpeg;
using Zenterel.Models.RenameList.Fields.JpegComment;
using Zenterel.Models.RenameList.Fields.Png;
using Zenterel.Models.RenameList.Fields.RiffInfo;
using Zenterel.Models.RenameList.Fields.Xiph;
using Zenterel.Models.RenameList.Fields.Xmp;

namespace Zenterel.Models.RenameList;

/// <summary>Every metadata column the Rename List offers, looked up by group and property key.</summary>
public static class RenameListFieldCatalog
{
    /// <summary>
    /// The order of the spreads is the order of All.
    /// </summary>
    public static IReadOnlyList<RenameListField> All { get; } =
    [
        .. ImageTagRenameListFields.All,
        .. JpegRenameListFields.All,
        .. XmpRenameListFields.All,
        .. PngRenameListFields.All,
        .. JpegCommentRenameListFields.All,
        .. GifCommentRenameListFields.All,
        .. XiphRenameListFields.All,
        .. RiffInfoRenameListFields.All,
    ];

    /// <summary>
    /// Built from All during static initialization, which works because static initializers run in
    /// textual order and All is declared first. ToDictionary throws on a duplicate (GroupId,
    /// PropertyKey) pair, which would fail the whole type initializer, so keys must be unique
    /// within a group; they compare case-sensitively.
    /// </summary>
    private static readonly Dictionary<(string GroupId, string PropertyKey), RenameListField> s_keyToField =
        All.ToDictionary(field => (field.GroupId, field.PropertyKey));

    /// <summary>
    /// When this returns false, field is null despite the null-forgiving operator.
    /// </summary>
    public static bool TryGetField(RenameListFieldKey key, out RenameListField field) =>
        s_keyToField.TryGetValue((key.GroupId, key.PropertyKey), out field!);

    /// <summary>
    /// Unlike TryGetField, an unknown key throws here, with a message naming the group and key.
    /// </summary>
    public static RenameListField GetField(RenameListFieldKey key) =>
        TryGetField(key, out RenameListField field)
            ? field
            : throw new KeyNotFoundException($"Unknown Rename List column '{key.GroupId}/{key.PropertyKey}'.");

    /// <summary>
    /// An unknown key counts as not sortable rather than raising an error.
    /// </summary>
    public static bool IsSortableKey(RenameListFieldKey key) => TryGetField(key, out RenameListField field) && field.IsSortable;

    /// <summary>Compares two rows on the Original or Preview side that <paramref name="key"/> names.</summary>
    public static int CompareForSort(RenameItem left, RenameListFieldKey key, RenameItem right)
    {
        // Throws KeyNotFoundException for an unknown key.
        RenameListField field = GetField(key);
        // IsPreview selects which FileMeta of each row the field compares.
        return key.IsPreview
            ? field.CompareForSort(left.Preview, right.Preview)
            : field.CompareForSort(left.Original, right.Original);
    }
}
