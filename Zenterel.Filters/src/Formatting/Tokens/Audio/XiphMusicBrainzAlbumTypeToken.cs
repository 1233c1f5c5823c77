/*
 * Reads the MUSICBRAINZ_ALBUMTYPE Xiph field from a rename item's audio tag overlay; construction
 * throws if XiphKeyLabels has no tip for it.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-musicbrainz-album-type")]
internal sealed class XiphMusicBrainzAlbumTypeToken : XiphOverlayFieldTokenBase
{
    public XiphMusicBrainzAlbumTypeToken() : base(["xiph-musicbrainz-album-type"], "MUSICBRAINZ_ALBUMTYPE") { }
}
