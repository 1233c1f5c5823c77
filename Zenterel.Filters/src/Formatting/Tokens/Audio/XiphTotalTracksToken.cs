/*
 * Reads the TOTALTRACKS Xiph field from a rename item's audio tag overlay as the xiph-total-tracks
 * token.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-total-tracks")]
internal sealed class XiphTotalTracksToken : XiphOverlayFieldTokenBase
{
    public XiphTotalTracksToken() : base(["xiph-total-tracks"], "TOTALTRACKS") { }
}
