/*
 * Reads the GROUPING Xiph field from a rename item's audio tag overlay as the xiph-grouping token.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-grouping")]
internal sealed class XiphGroupingToken : XiphOverlayFieldTokenBase
{
    public XiphGroupingToken() : base(["xiph-grouping"], "GROUPING") { }
}
