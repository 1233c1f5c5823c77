using Zenterel.Metadata.Audio.Tags;
using Zenterel.Models.Media;
using Zenterel.Models.Tags.Audio;

namespace Zenterel.Metadata.Audio;

/// <summary>
/// One coherent TagLib# read of a file — the tag projection and the
/// media-properties projection taken from the same opened file handle.
/// </summary>
/// <param name="Overlay">The tags' consumer projection (<see cref="AudioTagPersistence.ReadFrom"/>).</param>
/// <param name="Media">The media properties projection (<see cref="MediaPropertiesReader.ReadFrom"/>).</param>
public readonly record struct TagLibFileSnapshot(
    AudioTagOverlay Overlay,
    MediaProperties Media);
