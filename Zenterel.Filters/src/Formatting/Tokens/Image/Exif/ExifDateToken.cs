using Zenterel.Models.Tags.Image;

namespace Zenterel.Filters.Formatting.Tokens.Image.Exif;

/// <summary>Date Taken (the first Date Taken slot of the preview overlay, else the file's EXIF date taken).</summary>
[FormatTokenInfo("Date Taken", @"Image\Exif", "Date the photo was taken (EXIF/XMP), in a .NET date format", "exif-date:yyyy-MM-dd")]
internal sealed class ExifDateToken : IFormatToken
{
    public IReadOnlyList<string> Names { get; } = ["exif-date", "date-taken"];

    public Formatter Compile(string tokenArgs) => OptionalDateTokenCompile.Compile(tokenArgs, item =>
    {
        item.EnsureImagePropertiesLoaded();
        item.EnsureImageTagsLoaded();
        return DateTakenOverlayRead.TryGet(item.Preview.ImageTagOverlay, item.Preview.Exif?.DateTaken);
    });
}
