/*
 * Defines the single JPEG comment column. It reads the file-level JPEG comment from the image-tag
 * overlay and writes through a JpegCommentTarget. It shares the key string Comment with the
 * image-tag Comment constant but sits in its own JpegComment group.
 */
using Zenterel.Models.Filters;
using Zenterel.Models.Media;
using Zenterel.Models.Rename;

namespace Zenterel.Models.RenameList.Fields.JpegComment;

/// <summary>JPEG comment — <see cref="JpegCommentTarget" /> only (not EXIF Comment).</summary>
public static class JpegCommentRenameListFields
{
    public const string Group = "JpegComment";
    public const string GroupLabel = "JPEG Comment";
    public const string GroupPath = "Image\\JPEG Comment";
    public const string Comment = "Comment";

    public static IReadOnlyList<RenameListField> All { get; } =
    [
        new JpegCommentRenameListField(),
    ];
}

internal sealed class JpegCommentRenameListField : RenameListField
{
    /// <summary>
    /// Built the same way as the GIF comment field, differing only in group, group path, target and
    /// tip.
    /// </summary>
    public JpegCommentRenameListField()
        : base(
            JpegCommentRenameListFields.Group,
            JpegCommentRenameListFields.GroupPath,
            JpegCommentRenameListFields.Comment,
            JpegCommentRenameListFields.Comment,
            160,
            isWriteSupported: true,
            isSortable: true,
            RenameListMetadataRequirement.ImageTags,
            new JpegCommentTarget(),
            tip: "Read and write on JPEG. File comment, not EXIF Comment.")
    {
    }

    /// <summary>
    /// Returns an empty string when the overlay has no JPEG comment entry or its text is null.
    /// </summary>
    public override string Resolve(FileMeta meta) =>
        meta.ImageTagOverlay.JpegComment?.Comment ?? string.Empty;
}
