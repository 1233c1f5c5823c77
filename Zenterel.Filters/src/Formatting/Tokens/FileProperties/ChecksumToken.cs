/*
 * Compiles a checksum token. Compile parses and checks the comma-separated positional arguments
 * once. The returned formatter asks the item for the hex digest of the chosen algorithm, then
 * shortens it and sets its case. Bad arguments throw FormatStringException at compile time, never
 * per item.
 */
using System.Globalization;
using Zenterel.Filters.Formatting.FormatString;
using Zenterel.Metadata.Hash;

namespace Zenterel.Filters.Formatting.Tokens.FileProperties;

/// <summary>
/// Hash of the file's content: <c>checksum[:algo[,length[,case]]]</c> with algo md5 (default), sha1, sha256 or crc32,
/// length 0 (default) for all hex digits, case lower (default) or upper. Computed once per item and algorithm.
/// </summary>
[FormatTokenInfo("Checksum", "File Properties", "MD5, SHA-1, SHA-256 or CRC-32 of the file content", "checksum")]
internal sealed class ChecksumToken : IFormatToken
{
    public IReadOnlyList<string> Names { get; } = ["checksum"];

    public Formatter Compile(string tokenArgs)
    {
        // Blank arguments give no parts, so all three defaults apply. Entries are trimmed, so
        // "sha1, 8" reads as sha1 and 8.
        string[] parts = string.IsNullOrWhiteSpace(tokenArgs) ? [] : tokenArgs.Split(',', StringSplitOptions.TrimEntries);
        if (parts.Length > 3)
            throw new FormatStringException($"{FormatOptionsParsing.TokenDisplayName(this)}: expected algo[,length[,case]].");
        FileHashAlgorithm algorithm = FileHashAlgorithm.Md5;
        // With no first part, the algorithm stays MD5. Otherwise the keyword must parse.
        if (parts.Length > 0 && !FileHashAlgorithms.TryParseKeyword(parts[0], out algorithm))
            throw new FormatStringException($"{FormatOptionsParsing.TokenDisplayName(this)}: algorithm must be one of {string.Join(", ", FileHashAlgorithms.Keywords)} (got '{parts[0]}').");
        int length = parts.Length > 1 ? FormatOptionsParsing.ParseInt(parts[1], "length", this) : 0;
        if (length < 0)
            throw new FormatStringException($"{FormatOptionsParsing.TokenDisplayName(this)}: length must not be negative.");
        // Case is read only when a third part exists. It is lower-cased before matching, so
        // "Upper" gives true.
        bool upper = parts.Length > 2 && parts[2].ToLowerInvariant() switch
        {
            "lower" => false,
            "upper" => true,
            _ => throw new FormatStringException($"{FormatOptionsParsing.TokenDisplayName(this)}: case must be lower or upper (got '{parts[2]}')."),
        };
        return item =>
        {
            string hex = item.EnsureFileHashLoaded(algorithm);
            // A length of 0, or one at least as long as the digest, keeps every digit. For
            // example, length 8 on a 32-digit MD5 keeps the first 8.
            if (length > 0 && length < hex.Length)
                hex = hex[..length];
            // Both branches re-case the digest, so the output case never depends on how the loaded
            // hex was cased.
            return upper ? hex.ToUpperInvariant() : hex.ToLowerInvariant();
        };
    }
}
