using System.Buffers;
using System.Text;

using Zenterel.Models.Config;
using Zenterel.Utils;

namespace Zenterel.Engine.ConsoleCommand;

/// <summary>
/// Composes the copyable timeline console command from the UI state. Pure mapping:
/// <code>
///   &amp; "C:\Path\Zenterel0806.exe" C:\Scan -p "GUI Preset" --files yes --folders yes -r -c
/// </code>
/// Empty / whitespace sources fall back to <see cref="EmptySourceToken"/> so the command
/// always has the required source slot.
/// </summary>
public static class ConsoleCommandBuilder
{
    public const string EmptySourceToken = "<folder>";

    public static string Build(ConsoleCommandRequest request)
    {
        ArgumentNullException.ThrowIfNull(request);
        ArgumentNullException.ThrowIfNull(request.ExePath);
        ArgumentNullException.ThrowIfNull(request.Sources);

        // ALWAYS quote the exe path, even when it has no spaces. Source tokens use their own
        // conditional rule below.
        var sb = new StringBuilder();
        // "& " is PowerShell's call operator. Without it, a quoted exe path would be echoed as a
        // string instead of run.
        sb.Append("& ");
        sb.Append(QuoteToken(request.ExePath.Trim(), alwaysQuote: true));

        // Each entry is trimmed, blank entries are dropped, and order is kept.
        var sources = _RealSources(request.Sources);
        if (sources.Count == 0)
        {
            sb.Append(' ');
            // "<folder>" contains angle brackets, so it is emitted quoted, as "\"<folder>\"".
            sb.Append(QuoteToken(EmptySourceToken));
        }
        else
        {
            foreach (var src in sources)
            {
                sb.Append(' ');
                sb.Append(QuoteToken(src));
            }
        }

        var presetTrimmed = request.PresetName.TrimmedOrNull();
        if (presetTrimmed is not null)
        {
            sb.Append(" -p ");
            sb.Append(QuoteToken(presetTrimmed));
        }

        // Emitted before the switches so the flag order stays fixed. NoSubdirectories adds
        // nothing.
        _AppendAddModeFlags(sb, request.AddMode);

        if (request.IncludeSubdirs)
            sb.Append(" -r");
        if (request.DryRun)
            sb.Append(" --dry-run");
        if (request.ConfirmEachItem)
            sb.Append(" -c");
        if (request.ContinueOnRenameError)
            sb.Append(" --continue-on-rename-error");

        return sb.ToString();
    }

    /// <summary>
    /// Example: C:\My Files becomes "C:\My Files", and a"b becomes "a""b". Plain tokens such as
    /// C:\Scan stay bare.
    /// </summary>
    internal static string QuoteToken(string value, bool alwaysQuote = false)
    {
        ArgumentNullException.ThrowIfNull(value);

        if (!alwaysQuote && !_NeedsQuotes(value))
            return value;

        // Inner quotes are doubled and dollar signs are backtick-escaped, so PowerShell keeps
        // them literal inside the double-quoted token.
        var inner = value.Replace("\"", "\"\"", StringComparison.Ordinal)
            .Replace("$", "`$", StringComparison.Ordinal);
        return "\"" + inner + "\"";
    }

    private static bool _NeedsQuotes(string value)
    {
        // An empty token must be quoted, otherwise it would drop out of the command and shift the
        // arguments after it.
        if (value.Length == 0)
            return true;

        if (value.AsSpan().ContainsAny(_ShellMetaChars))
            return true;

        return value.Any(char.IsWhiteSpace);
    }

    private static List<string> _RealSources(IReadOnlyList<string> sources)
    {
        var output = new List<string>();
        foreach (var raw in sources)
        {
            var trimmed = raw.TrimmedOrNull();
            if (trimmed is not null)
                output.Add(trimmed);
        }

        return output;
    }

    private static void _AppendAddModeFlags(StringBuilder sb, RenameListAddMode addMode)
    {
        switch (addMode)
        {
            case RenameListAddMode.NoSubdirectories:
                return;
            case RenameListAddMode.FilesOnly:
                sb.Append(" --files no --folders yes");
                return;
            case RenameListAddMode.FilesAndFolders:
                sb.Append(" --files yes --folders yes");
                return;
            default:
                // A new enum member fails loudly here instead of silently producing a command
                // without add-mode flags.
                throw new ArgumentOutOfRangeException(nameof(addMode), addMode, "Unknown add mode.");
        }
    }

    private static readonly SearchValues<char> _ShellMetaChars = SearchValues.Create("&|;$%^()\"*?<>");
}
