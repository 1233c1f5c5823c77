using Zenterel.Models.Tags.Audio.Xiph;
using Zenterel.Models.Tags.Image;

namespace Zenterel.Models.Filters;

/// <summary>What a filter step reads and edits on a Rename List item (a part of the name, a folder, a tag field…).</summary>
public abstract record FilterTarget;

/// <summary>A target that lives in the item's image tag overlay.</summary>
public interface IImageOverlayFilterTarget;

/// <summary>A target that lives in the item's audio tag overlay.</summary>
public interface IAudioOverlayFilterTarget;

/// <summary>The name of the folder <see cref="Level"/> steps up from the file (1 = the containing folder).</summary>
public sealed record AncestorFolderTarget(int Level) : FilterTarget;

public sealed record PngTextFieldTarget : FilterTarget, IImageOverlayFilterTarget
{
    public PngTextFieldTarget(string Field) => this.Field = Field;

    private readonly string fieldName = "";
    public string Field
    {
        get => fieldName;
        init => fieldName = OverlayTargetKeys.Canonical(value, ImageTagFieldKeys.PngKeys);
    }
}

public sealed record JpegCommentTarget : FilterTarget, IImageOverlayFilterTarget;

public sealed record GifCommentTarget : FilterTarget, IImageOverlayFilterTarget;

public sealed record XiphFieldTarget : FilterTarget, IAudioOverlayFilterTarget
{
    public XiphFieldTarget(string Key) => this.Key = Key;

    private readonly string key = "";
    public string Key
    {
        get => key;
        init => key = OverlayTargetKeys.Canonical(value, XiphKeyLabels.KnownKeys);
    }
}

/// <summary>One ID3v2 frame; COMM, USLT and TXXX frames are told apart by language and description.</summary>
public sealed record Id3v2FrameTarget(string FrameId, string? Language = null, string? Description = null)
    : FilterTarget, IAudioOverlayFilterTarget;

public static class OverlayTargetKeys
{
    /// <summary>The catalog's spelling of a key that matches ignoring case, else the trimmed key.</summary>
    public static string Canonical(string key, IEnumerable<string> known)
    {
        string normalized = Normalize(key);
        return known.FirstOrDefault(k => string.Equals(k, normalized, StringComparison.OrdinalIgnoreCase)) ?? normalized;
    }

    public static string Normalize(string key)
    {
        ArgumentNullException.ThrowIfNull(key);
        return key.Trim();
    }
}

/// <summary>The field keys each image tag block knows.</summary>
public static class ImageTagFieldKeys
{
    public static IReadOnlyList<string> ExifKeys { get; } = [.. ExifTagFields.All.Select(f => f.Key)];

    public static IReadOnlyList<string> XmpKeys { get; } = [.. XmpTagFields.All.Select(f => f.Key)];

    public static IReadOnlyList<string> PngKeys { get; } = [.. PngTextFields.All.Select(f => f.Key)];
}
