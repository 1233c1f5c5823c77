/*
 * Compiles an id3v2 token into a formatter that reads one ID3v2 frame from the item's preview tag
 * overlay. Compile checks the frame id once and rejects it with FormatStringException. Each call
 * then looks the frame up in the Id3v2 block, directly by key for plain frames and by a scan with
 * description matching for TXXX, COMM and USLT.
 */
using Zenterel.Filters.Formatting.FormatString;
using Zenterel.Models.Tags.Audio;
using Zenterel.Models.Tags.Audio.Id3v2;

namespace Zenterel.Filters.Formatting.Tokens.Audio;

/// <summary>
/// Text of an ID3v2 frame of the preview overlay: <c>id3v2:frame=TIT2</c>, or for TXXX/COMM/USLT
/// <c>id3v2:frame=COMM,description=…</c> (any language; an empty description takes the first such frame).
/// </summary>
[FormatTokenInfo("ID3v2 Frame", "Audio", "Text of an ID3v2 frame (by frame id and description)", "id3v2:frame=TIT2")]
internal sealed class Id3v2FrameToken : IFormatToken
{
    public IReadOnlyList<string> Names { get; } = ["id3v2"];

    public Formatter Compile(string tokenArgs)
    {
        var options = FormatOptionsParsing.ParseNamed(tokenArgs, this, "frame", "description");
        string frameId = FormatOptionsParsing.GetString(options, "frame", string.Empty).ToUpperInvariant();
        // TXXX is checked as "TXXX:" and COMM/USLT as "COMM::"/"USLT::", the key shape the parser
        // accepts for those ids, with empty trailing parts. Any other id is checked as written
        // after upper-casing.
        if (!Id3v2FrameIdentity.TryParseExactKey(frameId is "TXXX" ? "TXXX:" : frameId is "COMM" or "USLT" ? frameId + "::" : frameId, out _, out _, out _))
            throw new FormatStringException($"{FormatOptionsParsing.TokenDisplayName(this)}: frame must be a 4-character ID3v2 frame id (got '{frameId}').");
        string description = FormatOptionsParsing.GetString(options, "description", string.Empty);
        return item =>
        {
            item.EnsureAudioTagBlockSupported(AudioTagBlockKind.Id3v2);
            var block = item.Preview.AudioTagOverlay.GetBlock(AudioTagBlockKind.Id3v2);
            if (block is null)
                return string.Empty;
            // Plain frames are looked up by their bare id as the key. A missing key gives "".
            if (frameId is not ("TXXX" or "COMM" or "USLT"))
                return block.GetValueOrDefault(frameId) ?? string.Empty;
            foreach (var (key, value) in block)
            {
                // The first matching frame in the block's enumeration order wins. A frame matches
                // when its id matches and, if a description was given, its description matches
                // exactly with case counted. The middle part of the key is ignored.
                if (Id3v2FrameIdentity.TryParseExactKey(key, out string id, out _, out string keyDescription)
                    && id == frameId
                    && (description.Length == 0 || string.Equals(keyDescription, description, StringComparison.Ordinal)))
                    return value;
            }

            // No matching frame yields an empty string rather than an error.
            return string.Empty;
        };
    }
}
