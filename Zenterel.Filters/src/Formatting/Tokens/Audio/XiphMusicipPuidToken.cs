/*
 * Reads the MUSICIP_PUID Xiph field from a rename item's audio tag overlay as the
 * xiph-musicip-puid token.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-musicip-puid")]
internal sealed class XiphMusicipPuidToken : XiphOverlayFieldTokenBase
{
    public XiphMusicipPuidToken() : base(["xiph-musicip-puid"], "MUSICIP_PUID") { }
}
