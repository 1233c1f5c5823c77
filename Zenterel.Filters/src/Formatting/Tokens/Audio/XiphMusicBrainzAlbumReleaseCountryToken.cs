/*
 * Reads the MUSICBRAINZ_RELEASECOUNTRY Xiph field from a rename item's audio tag overlay; the
 * token name says album-release-country though the key is RELEASECOUNTRY.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-musicbrainz-album-release-country")]
internal sealed class XiphMusicBrainzAlbumReleaseCountryToken : XiphOverlayFieldTokenBase
{
    public XiphMusicBrainzAlbumReleaseCountryToken() : base(["xiph-musicbrainz-album-release-country"], "MUSICBRAINZ_RELEASECOUNTRY") { }
}
