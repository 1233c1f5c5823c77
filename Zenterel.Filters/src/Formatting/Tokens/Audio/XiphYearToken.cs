/*
 * Reads the YEAR Xiph field from a rename item's audio tag overlay as xiph-year.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-year")]
internal sealed class XiphYearToken : XiphOverlayFieldTokenBase
{
    public XiphYearToken() : base(["xiph-year"], "YEAR") { }
}
