/*
 * Reads the TEMPO Xiph field from a rename item's audio tag overlay as the xiph-tempo token.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-tempo")]
internal sealed class XiphTempoToken : XiphOverlayFieldTokenBase
{
    public XiphTempoToken() : base(["xiph-tempo"], "TEMPO") { }
}
