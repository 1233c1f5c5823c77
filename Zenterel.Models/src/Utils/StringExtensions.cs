using System.Collections.Immutable;

using Zenterel.Models;

namespace Zenterel.Utils;

/// <summary>Small string and path helpers shared by every part.</summary>
public static class StringExtensions
{
    /// <summary>Trimmed text, or <see langword="null"/> when the text is null, empty or blank.</summary>
    public static string? TrimmedOrNull(this string? text)
    {
        string? trimmed = text?.Trim();
        return string.IsNullOrEmpty(trimmed) ? null : trimmed;
    }

    /// <summary>True when the text is null, empty or only white space.</summary>
    public static bool IsBlank(this string? text) => string.IsNullOrWhiteSpace(text);

    /// <summary>Document metadata text with control characters dropped and white space trimmed; null when nothing is left.</summary>
    public static string? NormalizeMetadataText(this string? text)
    {
        if (text is null)
        {
            return null;
        }

        string cleaned = new(text.Where(c => c is '\t' or '\n' or '\r' || !char.IsControl(c)).ToArray());
        return cleaned.TrimmedOrNull();
    }

    /// <summary>Trimmed values with empties dropped.</summary>
    public static ImmutableArray<string> TrimNonEmpty(this string[]? values) =>
        values is null ? [] : [.. values.Select(v => v?.TrimmedOrNull()).OfType<string>()];

    /// <summary>Throws unless the path names an existing regular file (not a folder).</summary>
    public static void RequireExistingRegularFile(this string absolutePath)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(absolutePath);
        if (Directory.Exists(absolutePath))
        {
            throw new UserException($"'{absolutePath}' is a folder, not a file.");
        }

        if (!File.Exists(absolutePath))
        {
            throw new FileNotFoundException($"File not found: '{absolutePath}'.", absolutePath);
        }
    }

    /// <summary>The path's extension without its leading dot ("" when there is none).</summary>
    public static string ExtensionWithoutDot(this string path) => Path.GetExtension(path).TrimStart('.');
}

/// <summary>";"-separated lists as shown in tag editors.</summary>
public static class DelimitedText
{
    public const string Separator = "; ";

    /// <summary>Splits on ';', trims each item and drops empties.</summary>
    public static IReadOnlyList<string> Split(string? text) =>
        string.IsNullOrEmpty(text)
            ? []
            : text.Split(';', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);

    /// <summary>Joins the non-empty trimmed items with "; ", or null when there are none.</summary>
    public static string? JoinOrNull(this IEnumerable<string?>? items)
    {
        if (items is null)
        {
            return null;
        }

        string joined = string.Join(Separator, items.Select(i => i?.Trim()).Where(i => !string.IsNullOrEmpty(i)));
        return joined.Length == 0 ? null : joined;
    }

    /// <summary>The list re-joined in its canonical "a; b" form.</summary>
    public static string Normalize(string text) => JoinOrNull(Split(text)) ?? string.Empty;

    /// <summary>True when both texts hold the same items in the same order.</summary>
    public static bool SameList(string? left, string? right) => Split(left).SequenceEqual(Split(right), StringComparer.Ordinal);
}

public static class FilesystemAttributes
{
    public static bool IsDirectory(FileAttributes attributes) => (attributes & FileAttributes.Directory) != 0;
}

public static class PathComparers
{
    /// <summary>Path comparison as the operating system's file system does it.</summary>
    public static StringComparer Os { get; } = IgnoresCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;

    internal static bool IgnoresCase => OperatingSystem.IsWindows() || OperatingSystem.IsMacOS();
}

public static class PathRelations
{
    private static string _Normalize(string path) => Path.TrimEndingDirectorySeparator(Path.GetFullPath(path));

    public static bool IsSamePath(string left, string right) => PathComparers.Os.Equals(_Normalize(left), _Normalize(right));

    /// <summary>True when <paramref name="path"/> lies below <paramref name="folder"/>.</summary>
    public static bool IsDescendantOf(string path, string folder)
    {
        string prefix = _Normalize(folder) + Path.DirectorySeparatorChar;
        return _Normalize(path).StartsWith(prefix, PathComparers.IgnoresCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
    }

    /// <summary>
    /// Where <paramref name="path"/> stands once folder <paramref name="from"/> is moved to <paramref name="to"/>: the
    /// folder itself becomes <paramref name="to"/>, what lies below it moves along, any other path stays.
    /// </summary>
    public static string Rebase(string path, string from, string to) =>
        IsSamePath(path, from) ? to
        : IsDescendantOf(path, from) ? Path.Combine(to, Path.GetRelativePath(from, path))
        : path;
}
