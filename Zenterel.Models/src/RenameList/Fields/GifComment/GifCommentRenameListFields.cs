/*
 * Defines the single GIF comment column: a static catalog exposes a one-element list holding a
 * field that reads the comment from the file's image-tag overlay and writes through a
 * GifCommentTarget.
 */
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Models.RenameList.Fields.GifComment;

/// <summary>GIF comment — <see cref="GifCommentTarget" />.</summary>
public static class GifCommentRenameListFields
{
    public const string Group = "GifComment";
    public const string GroupLabel = "GIF Comment";
    public const string GroupPath = "Image\\GIF Comment";
    public const string Comment = "Comment";

    public static IReadOnlyList<RenameListField> All { get; } =
    [
        new GifCommentRenameListField(),
    ];
}

internal sealed class GifCommentRenameListField : RenameListField
{
    /// <summary>
    /// Passes the Comment constant as both the third and fourth base arguments, with a width of 160
    /// and image tags as the only metadata requirement.
    /// </summary>
    public GifCommentRenameListField()
        : base(
            GifCommentRenameListFields.Group,
            GifCommentRenameListFields.GroupPath,
            GifCommentRenameListFields.Comment,
            GifCommentRenameListFields.Comment,
            160,
            isWriteSupported: true,
            isSortable: true,
            RenameListMetadataRequirement.ImageTags,
            new GifCommentTarget(),
            tip: "Read and write on GIF.")
    {
    }

    /// <summary>
    /// Returns an empty string when the overlay has no GIF comment entry or its comment is null, so
    /// such files still get a cell value.
    /// </summary>
    public override string Resolve(FileMeta meta) =>
        meta.ImageTagOverlay.GifComment?.Comment ?? string.Empty;
}
