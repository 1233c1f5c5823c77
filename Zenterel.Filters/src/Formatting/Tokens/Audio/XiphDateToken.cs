/*
 * Reads the DATE Xiph field from a rename item's audio tag overlay as xiph-date.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-date")]
internal sealed class XiphDateToken : XiphOverlayFieldTokenBase
{
    public XiphDateToken() : base(["xiph-date"], "DATE") { }
}
