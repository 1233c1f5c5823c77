/*
 * Filters shell paths and writes them to a uniquely named temporary text file, one path per line,
 * in UTF-8 without a byte-order mark.
 */
using System.Text;

namespace Zenterel.ShellVerb;

internal static class ShellVerbFileList {
    public static IReadOnlyList<string> SelectNonEmptyPaths(IEnumerable<string> paths) {
        ArgumentNullException.ThrowIfNull(paths);

        List<string> result = [];
        foreach (string path in paths) {
            // Null and empty strings are dropped; whitespace-only strings are kept.
            if (!string.IsNullOrEmpty(path)) {
                result.Add(path);
            }
        }

        return result;
    }

    public static string WriteTempListFile(
        IReadOnlyList<string> paths,
        string? tempDirectory = null
    ) {
        ArgumentNullException.ThrowIfNull(paths);

        string directory = tempDirectory ?? Path.GetTempPath();
        // The N format gives 32 hex digits without hyphens, so each call gets a fresh file name.
        string fileName = $"zenterel-filelist-{Guid.NewGuid():N}.txt";
        string listPath = Path.Combine(directory, fileName);

        UTF8Encoding utf8NoBom = new(encoderShouldEmitUTF8Identifier: false);
        File.WriteAllLines(listPath, paths, utf8NoBom);
        return listPath;
    }
}
