/*
 * Builds and parses the overlay keys of ID3v2 frames, with TryParseExactKey reversing ToExactKey.
 * For example, ("COMM", "eng", "note") becomes "COMM:eng:note" and parses back to the same parts.
 */
namespace Zenterel.Models.Tags.Audio.Id3v2;

/// <summary>
/// Exact keys of ID3v2 frames in the audio overlay: the frame id alone ("TIT2"), "TXXX:description", or
/// "COMM:lang:description" / "USLT:lang:description".
/// </summary>
public static class Id3v2FrameIdentity
{
    /// <summary>
    /// Other frames ignore language and description. A null part becomes empty text, so COMM with
    /// no language gives "COMM::note".
    /// </summary>
    public static string ToExactKey(string frameId, string? language, string? description) => frameId switch
    {
        "TXXX" => $"TXXX:{description}",
        "COMM" or "USLT" => $"{frameId}:{language}:{description}",
        _ => frameId,
    };

    public static bool TryParseExactKey(string key, out string frameId, out string? language, out string description)
    {
        language = null;
        description = string.Empty;
        // The limit of three keeps any further colons inside the last part.
        string[] parts = key.Split(':', 3);
        frameId = parts[0];
        // The frame id must be exactly four upper-case ASCII letters or digits, so "tit2" fails.
        if (frameId.Length != 4 || !frameId.All(c => char.IsAsciiLetterUpper(c) || char.IsAsciiDigit(c)))
        {
            return false;
        }

        switch (frameId)
        {
            case "TXXX" when parts.Length >= 2:
                // Slices from index 5 instead of using parts[1], so a description with colons
                // stays whole: "TXXX:a:b" gives "a:b", and "TXXX:" gives an empty description.
                description = key[5..];
                return true;
            case "COMM" or "USLT" when parts.Length == 3:
                // An empty language maps back to null, matching what ToExactKey writes for a null
                // language.
                language = parts[1].Length == 0 ? null : parts[1];
                description = parts[2];
                return true;
            // Reached when these ids lack their parts, for example a bare "TXXX" or "COMM:eng".
            case "TXXX" or "COMM" or "USLT":
                return false;
            default:
                // Other ids must carry no colon, so "TIT2:x" fails.
                return parts.Length == 1;
        }
    }
}
