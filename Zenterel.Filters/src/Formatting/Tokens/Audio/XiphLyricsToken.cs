/*
 * Reads the LYRICS Xiph field from a rename item's audio tag overlay as the xiph-lyrics token.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-lyrics")]
internal sealed class XiphLyricsToken : XiphOverlayFieldTokenBase
{
    public XiphLyricsToken() : base(["xiph-lyrics"], "LYRICS") { }
}
