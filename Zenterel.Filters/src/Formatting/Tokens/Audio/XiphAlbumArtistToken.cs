/*
 * Reads the ALBUMARTIST Xiph field from a rename item's audio tag overlay as the xiph-album-artist
 * token.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-album-artist")]
internal sealed class XiphAlbumArtistToken : XiphOverlayFieldTokenBase
{
    public XiphAlbumArtistToken() : base(["xiph-album-artist"], "ALBUMARTIST") { }
}
