using System.Globalization;
using System.Text;
using System.Xml.Linq;
using Zenterel.Filters;
using Zenterel.Filters.Formatting.FormatString;
using Zenterel.Models.Filters;

namespace Zenterel.Engine.Migration;

/// <summary>
/// Readers for the previous version's preset XML and the list files it points to. The old format is not documented in
/// the tree; the shape below is the one the mapper reads:
/// <list type="bullet">
/// <item>an option is a child element or an attribute of the filter's body, named as the mapper names it
/// (<c>&lt;SearchString&gt;a&lt;/SearchString&gt;</c> or <c>SearchString="a"</c>; a child element wins);</item>
/// <item>the text a string filter edits is the body's <c>&lt;StringApply&gt;</c> element: <c>Target</c> (Name, Extension,
/// NameAndExtension/FullName, Folder with <c>Level</c>), <c>From</c> and <c>To</c> as signed positions (positive from the
/// left, negative from the right, as the mapper's own TrimBetween positions); no element means the whole file name;</item>
/// <item>format strings use the <c>&lt;name:args&gt;</c> tokens of this version, the counter in its positional form.</item>
/// </list>
/// </summary>
internal static class Zenterel7PresetXml
{
    private const string StringApplyElement = "StringApply";

    public static XElement? Child(XElement parent, string name) =>
        parent.Element(name)
        ?? parent.Elements().FirstOrDefault(e => e.Name.LocalName.Equals(name, StringComparison.OrdinalIgnoreCase));

    public static string ReadString(XElement parent, string name, string defaultValue) =>
        _Value(parent, name) ?? defaultValue;

    public static bool ReadBool(XElement parent, string name, bool defaultValue)
    {
        string? text = _Value(parent, name)?.Trim();
        if (text is null)
        {
            return defaultValue;
        }

        if (bool.TryParse(text, out bool value))
        {
            return value;
        }

        return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number)
            ? number != 0
            : defaultValue;
    }

    public static int ReadInt(XElement parent, string name, int defaultValue) =>
        int.TryParse(_Value(parent, name)?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value)
            ? value
            : defaultValue;

    public static char ReadChar(XElement parent, string name, char defaultValue)
    {
        string? text = _Value(parent, name);
        return string.IsNullOrEmpty(text) ? defaultValue : text[0];
    }

    public static DateTime? ReadDateTime(XElement parent, string name) =>
        DateTime.TryParse(_Value(parent, name)?.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime value)
            ? value
            : null;

    /// <summary>
    /// Reads the body's <c>StringApply</c> element into a text target and scope. False (with a warning) for a target this
    /// version has no counterpart for; the filter is then skipped.
    /// </summary>
    public static bool TryParseStringApply(
        XElement inner,
        out FilterTarget target,
        out StringApplyScope scope,
        out string? warning)
    {
        target = new FileNameTarget();
        scope = StringApplyScope.Whole;
        warning = null;
        XElement? apply = Child(inner, StringApplyElement);
        if (apply is null)
        {
            return true;
        }

        string targetName = ReadString(apply, "Target", "Name").Trim();
        switch (targetName.ToUpperInvariant())
        {
            case "NAME" or "FILENAME" or "":
                break;
            case "EXTENSION":
                target = new FileExtensionTarget();
                break;
            case "NAMEANDEXTENSION" or "FULLNAME":
                target = new FullNameTarget();
                break;
            case "FOLDER" or "PARENTFOLDER":
                target = new AncestorFolderTarget(Math.Max(1, ReadInt(apply, "Level", 1)));
                break;
            default:
                warning = $"skipped a filter that edits \"{targetName}\" (no such text target in this version).";
                return false;
        }

        int from = ReadInt(apply, "From", 1);
        int to = ReadInt(apply, "To", -1);
        scope = new StringApplyScope(
            Math.Max(1, Math.Abs(from)),
            from < 0 ? StringScopeAnchor.Right : StringScopeAnchor.Left,
            Math.Max(1, Math.Abs(to)),
            to > 0 ? StringScopeAnchor.Left : StringScopeAnchor.Right);
        return true;
    }

    /// <summary>
    /// Finds a list file: <paramref name="path"/> itself, else its file name (old paths may use '\') or relative path
    /// in each of <paramref name="searchDirectories"/>.
    /// </summary>
    public static bool TryReadListFile(
        string path,
        IReadOnlyList<string> searchDirectories,
        out string? text,
        out string? resolvedPath)
    {
        text = null;
        resolvedPath = null;
        if (string.IsNullOrWhiteSpace(path))
        {
            return false;
        }

        string normalized = path.Trim().Replace('\\', Path.DirectorySeparatorChar);
        string fileName = normalized[(normalized.LastIndexOf(Path.DirectorySeparatorChar) + 1)..];
        List<string> candidates = [normalized];
        foreach (string directory in searchDirectories)
        {
            if (!Path.IsPathRooted(normalized))
            {
                candidates.Add(Path.Combine(directory, normalized));
            }

            if (fileName.Length > 0)
            {
                candidates.Add(Path.Combine(directory, fileName));
            }
        }

        foreach (string candidate in candidates)
        {
            if (File.Exists(candidate))
            {
                text = File.ReadAllText(candidate);
                resolvedPath = candidate;
                return true;
            }
        }

        return false;
    }

    /// <summary>A Casing List file: one word (as it should be cased) per line; blank lines are ignored.</summary>
    public static IReadOnlyList<string> ParseCasingListLines(string text) =>
        _Lines(text).Select(line => line.Trim()).Where(line => line.Length > 0).ToArray();

    /// <summary>
    /// A Replace List file: one pair per line, search and replacement split at the first "=&gt;" (this version's list
    /// syntax) or else at the first tab; blank lines and lines with an empty search are ignored.
    /// </summary>
    public static IReadOnlyList<(string, string)> ParseReplaceListPairs(string text)
    {
        List<(string, string)> pairs = [];
        foreach (string line in _Lines(text))
        {
            int arrow = line.IndexOf("=>", StringComparison.Ordinal);
            int cut = arrow >= 0 ? arrow : line.IndexOf('\t');
            string search = cut >= 0 ? line[..cut] : line;
            string replace = cut < 0 ? "" : line[(cut + (arrow >= 0 ? 2 : 1))..];
            if (arrow >= 0)
            {
                search = search.Trim();
                replace = replace.Trim();
            }

            if (search.Length > 0)
            {
                pairs.Add((search, replace));
            }
        }

        return pairs;
    }

    /// <summary>A Name List file: one name per line, in order; empty lines at the end are dropped.</summary>
    public static IReadOnlyList<string> ParseNameListLines(string text)
    {
        List<string> lines = _Lines(text).ToList();
        while (lines.Count > 0 && lines[^1].Trim().Length == 0)
        {
            lines.RemoveAt(lines.Count - 1);
        }

        return lines;
    }

    /// <summary>
    /// Rewrites an old format string into this version's syntax: the positional counter
    /// (<c>counter:start,step,zeros,length,folder</c>) becomes the named form, a literal '&lt;' becomes '&lt;&lt;', and a
    /// token this version cannot compile is kept as literal text with a warning.
    /// </summary>
    public static string RewriteFormatString(string text, List<string> warnings)
    {
        ArgumentNullException.ThrowIfNull(warnings);
        if (string.IsNullOrEmpty(text))
        {
            return text ?? "";
        }

        var result = new StringBuilder(text.Length);
        int i = 0;
        while (i < text.Length)
        {
            int end = text[i] == '<' ? _TokenEnd(text, i) : -1;
            if (end < 0)
            {
                result.Append(text[i] == '<' ? "<<" : text[i].ToString());
                i++;
                continue;
            }

            result.Append(_RewriteToken(text[(i + 1)..end], warnings));
            i = end + 1;
        }

        return result.ToString();
    }

    private static string _RewriteToken(string body, List<string> warnings)
    {
        int colon = body.IndexOf(':');
        string name = colon < 0 ? body : body[..colon];
        string? args = colon < 0 ? null : body[(colon + 1)..];
        if (name.Equals("counter", StringComparison.OrdinalIgnoreCase) && args is not null && !args.Contains('='))
        {
            if (_TryNamedCounterArgs(args, out string named))
            {
                return "<counter:" + named + ">";
            }
        }
        else
        {
            string token = "<" + body + ">";
            if (FormatTokenCatalog.TryGet(name, out _) && _Compiles(token))
            {
                return token;
            }
        }

        warnings.Add($"format token <{body}> is not supported; kept as text.");
        return "<<" + body.Replace("<", "<<", StringComparison.Ordinal) + ">";
    }

    private static bool _TryNamedCounterArgs(string args, out string named)
    {
        named = "";
        string[] parts = args.Split(',');
        if (parts.Length != 5)
        {
            return false;
        }

        var numbers = new int[5];
        for (int k = 0; k < 5; k++)
        {
            if (!int.TryParse(parts[k].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out numbers[k]))
            {
                return false;
            }
        }

        string? padding = numbers[2] switch { 0 => "none", 1 => "auto", 2 => "custom", _ => null };
        if (padding is null || numbers[3] is < 0 or > 32 || numbers[4] is not (0 or 1))
        {
            return false;
        }

        named = string.Create(
            CultureInfo.InvariantCulture,
            $"initial={numbers[0]},step={numbers[1]},padding={padding},length={numbers[3]},resetScope={(numbers[4] == 1 ? "folder" : "global")}");
        return true;
    }

    private static bool _Compiles(string token)
    {
        try
        {
            FormatStringCompiler.Compile(token);
            return true;
        }
        catch (FormatStringException)
        {
            return false;
        }
    }

    /// <summary>Index of the '&gt;' closing the token that starts at <paramref name="start"/>, or -1 when none starts there.</summary>
    private static int _TokenEnd(string text, int start)
    {
        if (start + 1 >= text.Length || !char.IsAsciiLetter(text[start + 1]))
        {
            return -1;
        }

        int nameEnd = start + 1;
        while (nameEnd < text.Length && (char.IsAsciiLetterOrDigit(text[nameEnd]) || text[nameEnd] is '-' or '_'))
        {
            nameEnd++;
        }

        if (nameEnd >= text.Length || text[nameEnd] is not ('>' or ':'))
        {
            return -1;
        }

        int depth = 0;
        for (int j = nameEnd; j < text.Length; j++)
        {
            if (text[j] == '<' && j + 1 < text.Length && char.IsAsciiLetter(text[j + 1]))
            {
                depth++;
            }
            else if (text[j] == '>')
            {
                if (depth == 0)
                {
                    return j;
                }

                depth--;
            }
        }

        return -1;
    }

    private static IEnumerable<string> _Lines(string text) =>
        text.Replace("\r\n", "\n", StringComparison.Ordinal).Replace('\r', '\n').Split('\n');

    private static string? _Value(XElement parent, string name)
    {
        XElement? child = Child(parent, name);
        if (child is not null)
        {
            return child.Value;
        }

        return (parent.Attribute(name)
            ?? parent.Attributes().FirstOrDefault(a => a.Name.LocalName.Equals(name, StringComparison.OrdinalIgnoreCase)))?.Value;
    }
}
