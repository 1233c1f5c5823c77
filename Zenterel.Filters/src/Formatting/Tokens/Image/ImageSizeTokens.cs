/*
 * Image width and height tokens share one base built from a token name and a reader function.
 * Compiling rejects any argument. Each expansion loads the image properties, then formats the
 * reader's number with invariant culture, or gives "" when the reader returns null.
 */
using System.Globalization;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Formatting.Tokens.Image;

/// <summary>Pixel width or height read from the image file ("" when the reader found none).</summary>
internal abstract class ImageSizeTokenBase(string name, Func<RenameItem, int?> read) : IFormatToken
{
    public IReadOnlyList<string> Names { get; } = [name];

    public Formatter Compile(string tokenArgs)
    {
        FormatOptionsParsing.RequireNoArgument(tokenArgs, FormatOptionsParsing.TokenDisplayName(this));
        return item =>
        {
            // Loading comes before read because both readers look at item.Preview.Image.
            item.EnsureImagePropertiesLoaded();
            return read(item)?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;
        };
    }
}

[FormatTokenInfo("Image Width", "Image", "Image width in pixels", "image-width")]
internal sealed class ImageWidthToken() : ImageSizeTokenBase("image-width", item => item.Preview.Image?.Width);

[FormatTokenInfo("Image Height", "Image", "Image height in pixels", "image-height")]
internal sealed class ImageHeightToken() : ImageSizeTokenBase("image-height", item => item.Preview.Image?.Height);
