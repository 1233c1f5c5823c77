/*
 * Reads the DISCTOTAL Xiph field from a rename item's audio tag overlay as the xiph-disc-total
 * token.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-disc-total")]
internal sealed class XiphDiscTotalToken : XiphOverlayFieldTokenBase
{
    public XiphDiscTotalToken() : base(["xiph-disc-total"], "DISCTOTAL") { }
}
