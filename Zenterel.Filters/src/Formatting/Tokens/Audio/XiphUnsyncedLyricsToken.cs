/*
 * Reads the UNSYNCEDLYRICS Xiph field from a rename item's audio tag overlay as the
 * xiph-unsynced-lyrics token.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-unsynced-lyrics")]
internal sealed class XiphUnsyncedLyricsToken : XiphOverlayFieldTokenBase
{
    public XiphUnsyncedLyricsToken() : base(["xiph-unsynced-lyrics"], "UNSYNCEDLYRICS") { }
}
