/*
 * Reads the CONDUCTOR Xiph field from a rename item's audio tag overlay as the xiph-conductor
 * token.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-conductor")]
internal sealed class XiphConductorToken : XiphOverlayFieldTokenBase
{
    public XiphConductorToken() : base(["xiph-conductor"], "CONDUCTOR") { }
}
