/*
 * Reads the CONTENTGROUP Xiph field from a rename item's audio tag overlay as the
 * xiph-content-group token.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-content-group")]
internal sealed class XiphContentGroupToken : XiphOverlayFieldTokenBase
{
    public XiphContentGroupToken() : base(["xiph-content-group"], "CONTENTGROUP") { }
}
