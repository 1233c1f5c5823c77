/*
 * Pairs a display label and optional tip with a prototype filter target. BuildTarget turns the
 * prototype into a concrete target by filling in per-item fields. Only ancestor-folder and ID3v2
 * frame prototypes take such fields. Matches decides whether an existing target belongs to this
 * option by comparing its type and its frame id, key or field name, never the per-item values.
 */
using Zenterel.Models.Filters;

namespace Zenterel.Filters;

/// <summary>
/// A row in a metadata picker combobox (`ArtistName — Artist (ID3v2)`).
/// <see cref="Prototype"/> is the canonical, parameterless <see cref="FilterTarget"/>;
/// <see cref="BuildTarget"/> clones the per-item fields back in at apply/insert time.
/// </summary>
public sealed record FilterTargetOption(
    string Label,
    FilterTarget Prototype,
    string? Tip = null)
{
    /// <summary>
    /// Returns a <see cref="FilterTarget"/> that matches the per-item identity (folder
    /// level / language / description).
    /// </summary>
    public FilterTarget BuildTarget(
        int ancestorFolderLevel,
        string? id3v2Language,
        string? id3v2Description)
    {
        // Ancestor-folder levels are clamped to at least 1, so 0 or -3 become 1 while 4 stays 4.
        // An ID3v2 frame keeps the prototype's frame id and takes the trimmed language and
        // description. Every other prototype is returned unchanged and ignores all three
        // arguments.
        return Prototype switch
        {
            AncestorFolderTarget
                => new AncestorFolderTarget(System.Math.Max(1, ancestorFolderLevel)),

            Id3v2FrameTarget frame
                => new Id3v2FrameTarget(
                    frame.FrameId,
                    _TrimOrNull(id3v2Language),
                    _TrimOrNull(id3v2Description)),

            _ => Prototype
        };
    }

    /// <summary>
    /// Case-insensitive metadata-name match against <see cref="Prototype"/>, ignoring
    /// the per-item fields.
    /// </summary>
    public bool Matches(FilterTarget target)
    {
        System.ArgumentNullException.ThrowIfNull(target);

        // A target of a different type never matches a prototype from the listed branches. An
        // ancestor-folder prototype matches any level, and a "TPE1" frame prototype matches a
        // "tpe1" frame with any language or description. Unlisted prototype types fall back to
        // Prototype.Equals.
        return Prototype switch
        {
            AncestorFolderTarget
                => target is AncestorFolderTarget,

            Id3v2FrameTarget frame
                => target is Id3v2FrameTarget f
                    && string.Equals(frame.FrameId, f.FrameId,
                        StringComparison.OrdinalIgnoreCase),

            XiphFieldTarget vc
                => target is XiphFieldTarget f
                    && string.Equals(vc.Key, f.Key, StringComparison.OrdinalIgnoreCase),

            ApeFieldTarget ape
                => target is ApeFieldTarget f
                    && string.Equals(ape.Key, f.Key, StringComparison.OrdinalIgnoreCase),

            RiffInfoFieldTarget riff
                => target is RiffInfoFieldTarget f
                    && string.Equals(riff.Key, f.Key, StringComparison.OrdinalIgnoreCase),

            AsfFieldTarget asf
                => target is AsfFieldTarget f
                    && string.Equals(asf.Key, f.Key, StringComparison.OrdinalIgnoreCase),

            AppleFieldTarget m4a
                => target is AppleFieldTarget f
                    && string.Equals(m4a.Key, f.Key, StringComparison.OrdinalIgnoreCase),

            XmpFieldTarget xmp
                => target is XmpFieldTarget f
                    && string.Equals(xmp.Field, f.Field, StringComparison.OrdinalIgnoreCase),

            ExifFieldTarget exif
                => target is ExifFieldTarget f
                    && string.Equals(exif.Field, f.Field, StringComparison.OrdinalIgnoreCase),

            PngTextFieldTarget png
                => target is PngTextFieldTarget f
                    && string.Equals(png.Field, f.Field, StringComparison.OrdinalIgnoreCase),

            _ => Prototype.Equals(target)
        };
    }

    private static string? _TrimOrNull(string? value)
    {
        // Null, empty or whitespace-only input becomes null, so blank fields are not stored; " eng
        // " becomes "eng".
        return string.IsNullOrWhiteSpace(value) ? null : value!.Trim();
    }
}
