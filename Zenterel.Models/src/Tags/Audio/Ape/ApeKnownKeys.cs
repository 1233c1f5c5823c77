/*
 * Lists the APE item keys on offer: the fixed common keys, followed by the ApeKey of each
 * AudioCatalogFieldMaps row in that table's order.
 */
namespace Zenterel.Models.Tags.Audio.Ape;

public static class ApeKnownKeys
{
    public static IReadOnlyList<string> All { get; } =
    [
        "Title", "Artist", "Album", "Album Artist", "Composer", "Conductor", "Genre", "Comment", "Lyrics", "Copyright",
        "Grouping", "Year", "Track", "TrackCount", "Disc", "DiscCount", "BPM",
        .. AudioCatalogFieldMaps.All.Select(row => row.ApeKey),
    ];
}
