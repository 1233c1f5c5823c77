/*
 * Reads the COMMENT Xiph field from a rename item's audio tag overlay as the xiph-comment token.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-comment")]
internal sealed class XiphCommentToken : XiphOverlayFieldTokenBase
{
    public XiphCommentToken() : base(["xiph-comment"], "COMMENT") { }
}
