using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-copyright")]
internal sealed class XiphCopyrightToken : XiphOverlayFieldTokenBase
{
    public XiphCopyrightToken() : base(["xiph-copyright"], "COPYRIGHT") { }
}
