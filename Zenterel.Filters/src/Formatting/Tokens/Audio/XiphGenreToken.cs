/*
 * Reads the GENRE Xiph field from a rename item's audio tag overlay as the xiph-genre token.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-genre")]
internal sealed class XiphGenreToken : XiphOverlayFieldTokenBase
{
    public XiphGenreToken() : base(["xiph-genre"], "GENRE") { }
}
