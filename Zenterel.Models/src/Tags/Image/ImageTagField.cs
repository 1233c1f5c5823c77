/*
 * Declares the image tag fields with their JSON names, plus enums for field value kinds and image
 * file formats, and constant label and tip strings; these are declarations only, with no logic
 * linking them.
 */
using System.Text.Json.Serialization;

namespace Zenterel.Models.Tags.Image;

public enum ImageTagField
{
    /// <summary>
    /// With a string enum converter, each member serializes under its attribute's name, so Title
    /// becomes "title".
    /// </summary>
    [JsonStringEnumMemberName("title")]
    Title,

    [JsonStringEnumMemberName("caption")]
    Caption,

    [JsonStringEnumMemberName("comment")]
    Comment,

    [JsonStringEnumMemberName("author")]
    Author,

    [JsonStringEnumMemberName("keywords")]
    Keywords,

    [JsonStringEnumMemberName("copyright")]
    Copyright,

    [JsonStringEnumMemberName("dateTaken")]
    DateTaken,

    [JsonStringEnumMemberName("rating")]
    Rating
}

public enum ImageTagFieldKind
{
    Text,
    DateTaken,
    Rating
}

public static class ImageTagFieldLabels
{
    public const string Comment = "Comment";
}

public static class ImageTagFieldTips
{
    public const string JpegComment = "Read and write on JPEG. File comment, not EXIF Comment.";
    public const string GifComment = "Read and write on GIF.";
}

public enum ImageTagFileKind
{
    Unknown,
    Jpeg,
    Png,
    Gif
}
