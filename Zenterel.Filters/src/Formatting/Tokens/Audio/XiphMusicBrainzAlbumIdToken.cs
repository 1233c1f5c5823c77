/*
 * Reads the MUSICBRAINZ_ALBUMID Xiph field from a rename item's audio tag overlay; construction
 * throws if XiphKeyLabels has no tip for it.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-musicbrainz-album-id")]
internal sealed class XiphMusicBrainzAlbumIdToken : XiphOverlayFieldTokenBase
{
    public XiphMusicBrainzAlbumIdToken() : base(["xiph-musicbrainz-album-id"], "MUSICBRAINZ_ALBUMID") { }
}
