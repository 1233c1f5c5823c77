/*
 * Reads the MUSICBRAINZ_ALBUMSTATUS Xiph field from a rename item's audio tag overlay;
 * construction throws if XiphKeyLabels has no tip for that key.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-musicbrainz-album-status")]
internal sealed class XiphMusicBrainzAlbumStatusToken : XiphOverlayFieldTokenBase
{
    public XiphMusicBrainzAlbumStatusToken() : base(["xiph-musicbrainz-album-status"], "MUSICBRAINZ_ALBUMSTATUS") { }
}
