/*
 * Reads the TRACKTOTAL Xiph field from a rename item's audio tag overlay as the xiph-track-total
 * token.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-track-total")]
internal sealed class XiphTrackTotalToken : XiphOverlayFieldTokenBase
{
    public XiphTrackTotalToken() : base(["xiph-track-total"], "TRACKTOTAL") { }
}
