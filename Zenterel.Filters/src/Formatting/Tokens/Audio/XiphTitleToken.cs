/*
 * Reads the TITLE Xiph field from a rename item's audio tag overlay as the xiph-title token.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-title")]
internal sealed class XiphTitleToken : XiphOverlayFieldTokenBase
{
    public XiphTitleToken() : base(["xiph-title"], "TITLE") { }
}
