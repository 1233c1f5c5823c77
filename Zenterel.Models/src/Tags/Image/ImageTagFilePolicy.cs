#nullable enable

namespace Zenterel.Models.Tags.Image;

/// <summary>Which Image Tag blocks each file kind can carry on disk.</summary>
public static class ImageTagFilePolicy
{
    private static readonly ImageTagBlockKind[] _JpegBlocks =
    [
        ImageTagBlockKind.Exif,
        ImageTagBlockKind.Xmp,
        ImageTagBlockKind.JpegComment,
    ];

    private static readonly ImageTagBlockKind[] _PngBlocks =
    [
        ImageTagBlockKind.Xmp,
        ImageTagBlockKind.PngText,
    ];

    private static readonly ImageTagBlockKind[] _GifBlocks =
    [
        ImageTagBlockKind.GifComment,
    ];

    /// <summary>Gets every block kind this file kind may carry.</summary>
    /// <param name="fileKind">Image file kind from extension or probe.</param>
    /// <returns>Supported block kinds (possibly empty).</returns>
    public static IReadOnlyList<ImageTagBlockKind> GetSupportedBlocks(ImageTagFileKind fileKind)
    {
        switch (fileKind)
        {
            case ImageTagFileKind.Jpeg:
                return _JpegBlocks;
            case ImageTagFileKind.Png:
                return _PngBlocks;
            case ImageTagFileKind.Gif:
                return _GifBlocks;
            case ImageTagFileKind.Unknown:
                return [];
            default:
                throw new System.Diagnostics.UnreachableException(
                    $"Unexpected image tag file kind '{fileKind}'.");
        }
    }

    /// <summary>Returns whether a block kind belongs on a file kind.</summary>
    /// <param name="fileKind">Image file kind.</param>
    /// <param name="block">Block to test.</param>
    /// <returns><see langword="true" /> when supported.</returns>
    public static bool Supports(ImageTagFileKind fileKind, ImageTagBlockKind block)
    {
        return GetSupportedBlocks(fileKind).Contains(block);
    }

    /// <summary>Requires <paramref name="block" /> to be writable on <paramref name="fileKind" />.</summary>
    /// <param name="fileKind">Image file kind.</param>
    /// <param name="block">Block the caller may set or clear.</param>
    /// <param name="extensionWithoutDot">Optional extension for messages about unrecognized file kinds.</param>
    /// <exception cref="NotSupportedException">
    /// <paramref name="block" /> is not supported for <paramref name="fileKind" />.
    /// </exception>
    public static void EnsureSupported(
        ImageTagFileKind fileKind,
        ImageTagBlockKind block,
        string? extensionWithoutDot = null)
    {
        if (Supports(fileKind, block))
        {
            return;
        }

        if (fileKind == ImageTagFileKind.Unknown)
        {
            throw new NotSupportedException(
                $"{_DescribeBlock(block)} tags are not supported for {_DescribeUnknownFileKind(extensionWithoutDot)}.");
        }

        var supported = GetSupportedBlocks(fileKind);
        var supportedText = supported.Count == 0
            ? "no image tag blocks are supported there"
            : "supported blocks: " + string.Join(", ", supported.Select(_DescribeBlock));

        throw new NotSupportedException(
            $"{_DescribeBlock(block)} tags are not supported in {_DescribeFileKind(fileKind)} files ({supportedText}).");
    }

    /// <summary>Maps a file extension (without leading dot) to an image file kind.</summary>
    /// <param name="extensionWithoutDot">Extension such as <c>jpg</c>.</param>
    /// <returns>Known file kind, or <see cref="ImageTagFileKind.Unknown" />.</returns>
    public static ImageTagFileKind FileKindFromExtension(string extensionWithoutDot)
    {
        if (string.IsNullOrWhiteSpace(extensionWithoutDot))
        {
            return ImageTagFileKind.Unknown;
        }

        var ext = extensionWithoutDot.Trim().TrimStart('.').ToLowerInvariant();

        return ext switch
        {
            "jpg" or "jpeg" or "jpe" => ImageTagFileKind.Jpeg,
            "png" => ImageTagFileKind.Png,
            "gif" => ImageTagFileKind.Gif,
            _ => ImageTagFileKind.Unknown,
        };
    }

    private static string _DescribeUnknownFileKind(string? extensionWithoutDot)
    {
        if (string.IsNullOrWhiteSpace(extensionWithoutDot))
        {
            return "this file type";
        }

        return "." + extensionWithoutDot.Trim().ToLowerInvariant() + " files";
    }

    private static string _DescribeBlock(ImageTagBlockKind block)
    {
        return block switch
        {
            ImageTagBlockKind.Exif => "EXIF",
            ImageTagBlockKind.Xmp => "XMP",
            ImageTagBlockKind.JpegComment => "JPEG Comment",
            ImageTagBlockKind.PngText => "PNG text",
            ImageTagBlockKind.GifComment => "GIF Comment",
            _ => block.ToString(),
        };
    }

    private static string _DescribeFileKind(ImageTagFileKind fileKind)
    {
        return fileKind switch
        {
            ImageTagFileKind.Jpeg => "JPEG",
            ImageTagFileKind.Png => "PNG",
            ImageTagFileKind.Gif => "GIF",
            ImageTagFileKind.Unknown => "unrecognized image",
            _ => throw new System.Diagnostics.UnreachableException(
                $"Unexpected image tag file kind '{fileKind}'."),
        };
    }
}
