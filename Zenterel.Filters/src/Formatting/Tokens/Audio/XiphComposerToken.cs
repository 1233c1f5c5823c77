/*
 * Reads the COMPOSER Xiph field from a rename item's audio tag overlay as the xiph-composer token.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-composer")]
internal sealed class XiphComposerToken : XiphOverlayFieldTokenBase
{
    public XiphComposerToken() : base(["xiph-composer"], "COMPOSER") { }
}
