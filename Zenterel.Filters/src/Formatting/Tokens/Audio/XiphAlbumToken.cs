/*
 * Reads the ALBUM Xiph field from a rename item's audio tag overlay as the xiph-album token.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-album")]
internal sealed class XiphAlbumToken : XiphOverlayFieldTokenBase
{
    public XiphAlbumToken() : base(["xiph-album"], "ALBUM") { }
}
