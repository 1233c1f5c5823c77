/*
 * Reads the TOTALDISCS Xiph field from a rename item's audio tag overlay as the xiph-total-discs
 * token.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-total-discs")]
internal sealed class XiphTotalDiscsToken : XiphOverlayFieldTokenBase
{
    public XiphTotalDiscsToken() : base(["xiph-total-discs"], "TOTALDISCS") { }
}
