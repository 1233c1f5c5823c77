using Zenterel.Models.Tags.Image;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.ImageTag;

/// <summary>One removable image tag block kind and its help text.</summary>
/// <param name="Kind">The block type.</param>
/// <param name="DisplayName">Name on the checkbox.</param>
/// <param name="Tip">Help text for the option.</param>
internal sealed record ImageTagBlockKindChoice(ImageTagBlockKind Kind, string DisplayName, string Tip)
{
    /// <summary>
    /// Warning for removing EXIF, which also drops the photo rotation.
    /// </summary>
    public const string ExifRemovalWarning =
        "Also removes camera info, GPS, Windows tags, and photo rotation. Photos can show sideways after this.";

    /// <summary>
    /// Each name lists in brackets the formats its kind applies to, and each tip opens with the
    /// same limit, so the checkbox and its help text agree on where removal takes effect.
    /// </summary>
    public static IReadOnlyList<ImageTagBlockKindChoice> All { get; } =
    [
        new(ImageTagBlockKind.Exif, "EXIF (JPEG)", "JPEG only. Removes EXIF APP1, including camera info, GPS, Windows tags, and photo rotation."),
        new(ImageTagBlockKind.Xmp, "XMP (JPEG, PNG)", "JPEG and PNG. Removes the XMP packet."),
        new(ImageTagBlockKind.PngText, "PNG text", "PNG only. Removes tEXt / iTXt keywords (Title, Author, …)."),
        new(ImageTagBlockKind.JpegComment, "JPEG Comment", "JPEG only. Removes the COM marker."),
        new(ImageTagBlockKind.GifComment, "GIF Comment", "GIF only. Removes the comment extension."),
    ];
}
