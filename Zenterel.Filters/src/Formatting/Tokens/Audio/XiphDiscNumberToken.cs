/*
 * Reads the DISCNUMBER Xiph field from a rename item's audio tag overlay as the xiph-disc-number
 * token.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-disc-number")]
internal sealed class XiphDiscNumberToken : XiphOverlayFieldTokenBase
{
    public XiphDiscNumberToken() : base(["xiph-disc-number"], "DISCNUMBER") { }
}
