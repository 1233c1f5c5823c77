/*
 * Reads the MUSICBRAINZ_TRACKID Xiph field from a rename item's audio tag overlay; construction
 * throws if XiphKeyLabels has no tip for it.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-musicbrainz-track-id")]
internal sealed class XiphMusicBrainzTrackIdToken : XiphOverlayFieldTokenBase
{
    public XiphMusicBrainzTrackIdToken() : base(["xiph-musicbrainz-track-id"], "MUSICBRAINZ_TRACKID") { }
}
