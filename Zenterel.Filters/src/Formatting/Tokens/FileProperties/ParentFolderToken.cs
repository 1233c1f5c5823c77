/*
 * Compiles a parent-folder token. Compile reads the level and bounds it once. The formatter walks
 * up the preview's directory path level−1 times and returns the name of the last segment.
 */
using Zenterel.Filters.Formatting.FormatString;

namespace Zenterel.Filters.Formatting.Tokens.FileProperties;

/// <summary>Name of the folder <c>level</c> steps up (1, the default, is the containing folder; "" above the root).</summary>
[FormatTokenInfo("Parent Folder", "File Properties", "Name of the containing folder, or of one further up (level 1-99)", "parent-folder:1")]
internal sealed class ParentFolderToken : IFormatToken
{
    public IReadOnlyList<string> Names { get; } = ["parent-folder"];

    public Formatter Compile(string tokenArgs)
    {
        int level = string.IsNullOrWhiteSpace(tokenArgs) ? 1 : FormatOptionsParsing.ParseInt(tokenArgs, "the level", this);
        if (level is < 1 or > 99)
            throw new FormatStringException($"{FormatOptionsParsing.TokenDisplayName(this)}: level must be 1-99 (got {level}).");
        return item =>
        {
            string? folder = item.Preview.DirectoryPath;
            // Level 1 takes no steps. For example, C:\a\b with level 2 moves to C:\a and yields
            // "a". The walk stops once the path becomes null or empty past the root, and then the
            // result is "".
            for (int step = 1; step < level && !string.IsNullOrEmpty(folder); step++)
                folder = Path.GetDirectoryName(folder);
            // Trailing separators are trimmed first, so GetFileName sees a real last segment
            // instead of an empty one.
            return string.IsNullOrEmpty(folder) ? string.Empty : Path.GetFileName(Path.TrimEndingDirectorySeparator(folder));
        };
    }
}
