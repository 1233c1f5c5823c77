/*
 * Reads the ASIN Xiph field from a rename item's audio tag overlay as xiph-asin.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-asin")]
internal sealed class XiphAsinToken : XiphOverlayFieldTokenBase
{
    public XiphAsinToken() : base(["xiph-asin"], "ASIN") { }
}
