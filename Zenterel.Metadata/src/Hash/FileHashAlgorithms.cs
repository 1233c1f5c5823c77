using System.Diagnostics;
using Zenterel.Utils;

namespace Zenterel.Metadata.Hash;

/// <summary>
/// Keyword/enum translation for <see cref="FileHashAlgorithm"/>. Keywords match
/// case-insensitively.
/// </summary>
public static class FileHashAlgorithms
{
    private static readonly (string Keyword, FileHashAlgorithm Algorithm)[] _entries =
    [
        ("md5", FileHashAlgorithm.Md5),
        ("sha1", FileHashAlgorithm.Sha1),
        ("sha256", FileHashAlgorithm.Sha256),
        ("crc32", FileHashAlgorithm.Crc32),
    ];

    private static readonly Dictionary<string, FileHashAlgorithm> _keywordToAlgorithm =
        _entries.ToDictionary(entry => entry.Keyword, entry => entry.Algorithm, StringComparer.OrdinalIgnoreCase);

    private static readonly Dictionary<FileHashAlgorithm, string> _algorithmToKeyword =
        _entries.ToDictionary(entry => entry.Algorithm, entry => entry.Keyword);

    /// <summary>
    /// Every accepted keyword, derived from the same declaration table
    /// <see cref="TryParseKeyword"/> and <see cref="ToKeyword"/> read.
    /// </summary>
    public static IReadOnlyList<string> Keywords { get; }
        = [.._entries.Select(entry => entry.Keyword)];

    /// <summary>
    /// <c>false</c> when <paramref name="keyword"/> is null or not a known keyword;
    /// <paramref name="algorithm"/> is then set to its default.
    /// </summary>
    public static bool TryParseKeyword(string? keyword, out FileHashAlgorithm algorithm)
    {
        if (keyword is null)
        {
            algorithm = default;

            return false;
        }

        return _keywordToAlgorithm.TryGetValue(keyword, out algorithm);
    }

    /// <summary>
    /// Every enum member is covered by <c>_entries</c>; a value outside them throws
    /// <see cref="UnreachableException"/>.
    /// </summary>
    public static string ToKeyword(FileHashAlgorithm algorithm)
    {
        if (_algorithmToKeyword.TryGetValue(algorithm, out var keyword))
        {
            return keyword;
        }

        throw new UnreachableException();
    }
}
