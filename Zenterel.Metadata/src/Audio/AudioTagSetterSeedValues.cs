namespace Zenterel.Metadata.Audio;

/// <summary>
/// The text-field seed values an audio tag-setter edit opens with.
/// </summary>
/// <remarks>
/// Built by <see cref="AudioTagSetterSeedReader.TryRead"/> from a file or by
/// <see cref="AudioTagSetterSeedReader.FromSemantic"/> from a semantic tag.
/// </remarks>
/// <param name="Performers">The track performers/artists text. May be empty; never null.</param>
/// <param name="Album">The album title; may be empty; never null.</param>
/// <param name="Title">The track title; may be empty; never null.</param>
/// <param name="Comment">Newlines flattened to spaces; may be empty; never null.</param>
/// <param name="Track">The track-number text — defaults to "1" when the native tag carries no track number; never empty; never null.</param>
/// <param name="Year">The year text — defaults to "0" when the native tag carries no year; never empty; never null.</param>
/// <param name="Genre">The joined genre strings; may be empty; never null.</param>
public sealed record AudioTagSetterSeedValues(
    string Performers,
    string Album,
    string Title,
    string Comment,
    string Track,
    string Year,
    string Genre);
