/*
 * Reads the BPM Xiph field from a rename item's audio tag overlay as xiph-bpm.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-bpm")]
internal sealed class XiphBpmToken : XiphOverlayFieldTokenBase
{
    public XiphBpmToken() : base(["xiph-bpm"], "BPM") { }
}
