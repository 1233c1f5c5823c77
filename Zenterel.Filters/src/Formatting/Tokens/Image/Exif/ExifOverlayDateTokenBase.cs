using Zenterel.Models.Rename;
using Zenterel.Models.Tags.Image;

namespace Zenterel.Filters.Formatting.Tokens.Image.Exif;

/// <summary>
/// EXIF date fields of the overlay catalog (<c>DateTime</c>, <c>DateTimeDigitized</c>): the argument is a .NET date
/// format (<see cref="OptionalDateTokenCompile"/>), read from the preview overlay or, without one, the file's EXIF.
/// </summary>
internal abstract class ExifOverlayDateTokenBase(IReadOnlyList<string> names, string fieldKey)
    : ExifOverlayFieldTokenBase(names, fieldKey)
{
    public override Formatter Compile(string tokenArgs) => OptionalDateTokenCompile.Compile(tokenArgs, item =>
    {
        item.EnsureImagePropertiesLoaded();
        item.EnsureImageTagsLoaded();
        return ExifTagFieldDisplay.GetDateTime(item.Preview.ImageTagOverlay, item.Preview.Exif, FieldKey);
    });
}
