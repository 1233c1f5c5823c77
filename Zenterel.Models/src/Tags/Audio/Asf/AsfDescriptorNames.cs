/*
 * Lists the ASF descriptor names on offer: the fixed names, followed by each AsfDescriptor of
 * AudioCatalogFieldMaps in that table's order.
 */
namespace Zenterel.Models.Tags.Audio.Asf;

public static class AsfDescriptorNames
{
    public static IReadOnlyList<string> All { get; } =
    [
        "Title", "Author", "Copyright", "WM/Text", "WM/AlbumTitle", "WM/AlbumArtist", "WM/Composer", "WM/Conductor",
        "WM/Genre", "WM/Lyrics", "WM/ContentGroupDescription", "WM/Year", "WM/TrackNumber", "TrackTotal", "WM/PartOfSet",
        "WM/BeatsPerMinute",
        .. AudioCatalogFieldMaps.All.Select(row => row.AsfDescriptor),
    ];
}
