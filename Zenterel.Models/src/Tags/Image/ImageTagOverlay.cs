#nullable enable

namespace Zenterel.Models.Tags.Image;

/// <summary>
/// Block-level Image Tag overlay as stored in one media file (all supported physical blocks).
/// </summary>
public sealed class ImageTagOverlay : IEquatable<ImageTagOverlay>
{
    /// <summary>Gets the file kind this overlay was decoded from.</summary>
    public ImageTagFileKind FileKind { get; set; }

    /// <summary>Gets the raw EXIF block, or <see langword="null" /> when absent.</summary>
    public ExifTagBlock? Exif { get; set; }

    /// <summary>Gets the raw XMP block, or <see langword="null" /> when absent.</summary>
    public XmpTagBlock? Xmp { get; set; }

    /// <summary>Gets the JPEG Comment segment block, or <see langword="null" /> when absent.</summary>
    public JpegCommentBlock? JpegComment { get; set; }

    /// <summary>Gets the PNG text chunk block, or <see langword="null" /> when absent.</summary>
    public PngTextBlock? PngText { get; set; }

    /// <summary>Gets the GIF Comment extension block, or <see langword="null" /> when absent.</summary>
    public GifCommentBlock? GifComment { get; set; }

    /// <summary>Returns whether a block is present on this overlay.</summary>
    /// <param name="kind">Block kind to test.</param>
    /// <returns><see langword="true" /> when that block is not <see langword="null" />.</returns>
    public bool HasBlock(ImageTagBlockKind kind)
    {
        switch (kind)
        {
            case ImageTagBlockKind.Exif:
                return Exif is not null;
            case ImageTagBlockKind.Xmp:
                return Xmp is not null;
            case ImageTagBlockKind.JpegComment:
                return JpegComment is not null;
            case ImageTagBlockKind.PngText:
                return PngText is not null;
            case ImageTagBlockKind.GifComment:
                return GifComment is not null;
            default:
                throw new ArgumentOutOfRangeException(nameof(kind), kind, "Unknown image tag block kind.");
        }
    }

    /// <summary>Returns whether any supported block is present.</summary>
    public bool HasAnyBlock()
    {
        return Exif is not null
            || Xmp is not null
            || JpegComment is not null
            || PngText is not null
            || GifComment is not null;
    }

    /// <summary>Removes one block from the overlay (does not write the file).</summary>
    /// <param name="kind">Block kind to detach.</param>
    public void ClearBlock(ImageTagBlockKind kind)
    {
        switch (kind)
        {
            case ImageTagBlockKind.Exif:
                Exif = null;
                break;
            case ImageTagBlockKind.Xmp:
                Xmp = null;
                break;
            case ImageTagBlockKind.JpegComment:
                JpegComment = null;
                break;
            case ImageTagBlockKind.PngText:
                PngText = null;
                break;
            case ImageTagBlockKind.GifComment:
                GifComment = null;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(kind), kind, "Unknown image tag block kind.");
        }
    }

    /// <summary>Removes every block from the overlay (does not write the file).</summary>
    public void ClearAllBlocks()
    {
        Exif = null;
        Xmp = null;
        JpegComment = null;
        PngText = null;
        GifComment = null;
    }

    /// <summary>Installs an empty block when absent; leaves an existing block unchanged.</summary>
    /// <param name="kind">Block kind that must exist before semantic writes.</param>
    public void EnsureEmptyBlock(ImageTagBlockKind kind)
    {
        if (HasBlock(kind))
        {
            return;
        }

        switch (kind)
        {
            case ImageTagBlockKind.Exif:
                Exif = new ExifTagBlock();
                break;
            case ImageTagBlockKind.Xmp:
                Xmp = new XmpTagBlock();
                break;
            case ImageTagBlockKind.JpegComment:
                JpegComment = new JpegCommentBlock();
                break;
            case ImageTagBlockKind.PngText:
                PngText = new PngTextBlock();
                break;
            case ImageTagBlockKind.GifComment:
                GifComment = new GifCommentBlock();
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(kind), kind, "Unknown image tag block kind.");
        }
    }

    /// <summary>Lists which block kinds are present on this overlay.</summary>
    /// <returns>Present block kinds in stable enum order.</returns>
    public IReadOnlyList<ImageTagBlockKind> GetPresentBlockKinds()
    {
        return [.. Enum.GetValues<ImageTagBlockKind>().Where(HasBlock)];
    }

    /// <summary>
    /// Tests whether two overlays carry the same raw blocks (not semantic equivalence).
    /// </summary>
    public bool TagBlocksStructurallyEquals(ImageTagOverlay? other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        return Equals(Exif, other.Exif)
            && Equals(Xmp, other.Xmp)
            && Equals(JpegComment, other.JpegComment)
            && Equals(PngText, other.PngText)
            && Equals(GifComment, other.GifComment);
    }

    /// <summary>Clones this overlay and copies each present block.</summary>
    public ImageTagOverlay Clone()
    {
        return new ImageTagOverlay
        {
            FileKind = FileKind,
            Exif = Exif is null ? null : Exif with { },
            Xmp = Xmp?.Clone(),
            JpegComment = JpegComment is null ? null : JpegComment with { },
            PngText = PngText is null ? null : PngText with { },
            GifComment = GifComment is null ? null : GifComment with { },
        };
    }

    /// <inheritdoc cref="TagBlocksStructurallyEquals" />
    public bool Equals(ImageTagOverlay? other)
    {
        return TagBlocksStructurallyEquals(other);
    }

    /// <inheritdoc />
    public override bool Equals(object? obj)
    {
        return Equals(obj as ImageTagOverlay);
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
        return HashCode.Combine(Exif, Xmp, JpegComment, PngText, GifComment);
    }
}
