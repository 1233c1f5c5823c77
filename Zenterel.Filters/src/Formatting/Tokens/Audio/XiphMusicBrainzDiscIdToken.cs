/*
 * Reads the MUSICBRAINZ_DISCID Xiph field from a rename item's audio tag overlay; construction
 * throws when XiphKeyLabels lacks its tip.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-musicbrainz-disc-id")]
internal sealed class XiphMusicBrainzDiscIdToken : XiphOverlayFieldTokenBase
{
    public XiphMusicBrainzDiscIdToken() : base(["xiph-musicbrainz-disc-id"], "MUSICBRAINZ_DISCID") { }
}
