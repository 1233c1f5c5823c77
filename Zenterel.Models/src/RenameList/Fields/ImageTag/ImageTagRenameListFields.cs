/*
 * Builds the image-tag column catalog once. _BuildAll walks each ImageTagFields entry in order,
 * wraps it in an ImageTagRenameListField with a width chosen by its kind, and exposes the result
 * as a read-only list. PropertyKey maps a field enum value to its catalog key, and Key holds the
 * key strings as constants.
 */
using Zenterel.Models.Tags.Image;

namespace Zenterel.Models.RenameList.Fields.ImageTag;

/// <summary>Image-tag columns (<see cref="ImageTagFields"/>).</summary>
public static class ImageTagRenameListFields
{
    public const string Group = "ImageTag";
    public const string GroupLabel = "Tag";
    public const string GroupPath = "Image\\Tag";
    public const string SemanticTipQualifier = "Image Tag · semantic";

    /// <summary>
    /// Initialized when the class is first used, and its order follows ImageTagFields.All.
    /// </summary>
    public static IReadOnlyList<RenameListField> All { get; } = _BuildAll();

    public static string PropertyKey(ImageTagField field) => ImageTagFields.For(field).Key;

    /// <summary>
    /// Date-taken columns get 60 and rating columns 40. Every other kind falls through to 160.
    /// </summary>
    private static int _DefaultWidth(ImageTagFieldInfo field)
    {
        if (field.Kind == ImageTagFieldKind.DateTaken)
        {
            return 60;
        }

        if (field.Kind == ImageTagFieldKind.Rating)
        {
            return 40;
        }

        return 160;
    }

    private static IReadOnlyList<RenameListField> _BuildAll()
    {
        var fields = new List<RenameListField>();
        foreach (var field in ImageTagFields.All)
        {
            fields.Add(new ImageTagRenameListField(field, _DefaultWidth(field)));
        }

        return fields.AsReadOnly();
    }

    public static class Key
    {
        public const string Title = "Title";
        public const string Caption = "Caption";
        public const string Comment = "Comment";
        public const string Author = "Author";
        public const string Keywords = "Keywords";
        public const string Copyright = "Copyright";
        public const string DateTaken = "DateTaken";
        public const string Rating = "Rating";
    }
}
