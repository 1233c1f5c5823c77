/*
 * Reads the DESCRIPTION Xiph field from a rename item's audio tag overlay as the xiph-description
 * token.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-description")]
internal sealed class XiphDescriptionToken : XiphOverlayFieldTokenBase
{
    public XiphDescriptionToken() : base(["xiph-description"], "DESCRIPTION") { }
}
