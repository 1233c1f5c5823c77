/*
 * Reads the MUSICBRAINZ_ARTISTID Xiph field from a rename item's audio tag overlay; construction
 * throws if XiphKeyLabels has no tip for it.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-musicbrainz-artist-id")]
internal sealed class XiphMusicBrainzArtistIdToken : XiphOverlayFieldTokenBase
{
    public XiphMusicBrainzArtistIdToken() : base(["xiph-musicbrainz-artist-id"], "MUSICBRAINZ_ARTISTID") { }
}
