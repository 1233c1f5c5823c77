/*
 * Reads the TRACKNUMBER Xiph field from a rename item's audio tag overlay as xiph-track-number.
 */
using Zenterel.Filters;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

[FormatTokenInfo(null, null, "xiph-track-number")]
internal sealed class XiphTrackNumberToken : XiphOverlayFieldTokenBase
{
    public XiphTrackNumberToken() : base(["xiph-track-number"], "TRACKNUMBER") { }

    /// <summary>
    /// Hands the base Format method and the token arguments to TrackNumberPad.
    /// </summary>
    public override Formatter Compile(string tokenArgs) => TrackNumberPad.Compile(this, new Formatter(Format), tokenArgs);
}
