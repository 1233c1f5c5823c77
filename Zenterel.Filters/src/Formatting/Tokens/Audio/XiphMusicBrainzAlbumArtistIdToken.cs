/*
 * Reads the MUSICBRAINZ_ALBUMARTISTID Xiph field from a rename item's audio tag overlay;
 * construction throws if XiphKeyLabels has no tip for that key.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-musicbrainz-album-artist-id")]
internal sealed class XiphMusicBrainzAlbumArtistIdToken : XiphOverlayFieldTokenBase
{
    public XiphMusicBrainzAlbumArtistIdToken() : base(["xiph-musicbrainz-album-artist-id"], "MUSICBRAINZ_ALBUMARTISTID") { }
}
