namespace Zenterel.Utils;

/// <summary>Wildcard masks as the exclude-masks editor shows them: one mask a line.</summary>
public static class WildcardMask
{
    public static string FormatForEditor(IReadOnlyList<string> masks) => string.Join(Environment.NewLine, masks);

    /// <summary>The editor's text back to masks: lines (or ';'-separated parts), trimmed, blanks dropped.</summary>
    public static IReadOnlyList<string> ParseEditorText(string? text) =>
        (text ?? string.Empty).Split(['\r', '\n', ';'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
}
