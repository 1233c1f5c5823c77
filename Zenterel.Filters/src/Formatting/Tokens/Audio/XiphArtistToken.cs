/*
 * Reads the ARTIST Xiph field from a rename item's audio tag overlay as the xiph-artist token.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-artist")]
internal sealed class XiphArtistToken : XiphOverlayFieldTokenBase
{
    public XiphArtistToken() : base(["xiph-artist"], "ARTIST") { }
}
