namespace Zenterel.Filters.Formatting.FormatString;

/// <summary>
/// Outcome of <see cref="FormatStringSyntax.TryValidate"/>: the top-level tokens in text order (nested tokens stay
/// inside their parent's <see cref="FormatTokenSpan.Args"/>), or the first syntax error and where it is.
/// </summary>
public sealed class FormatStringParseResult
{
    private FormatStringParseResult(bool success, IReadOnlyList<FormatTokenSpan> tokens, string? error, int errorPosition)
    {
        Success = success;
        Tokens = tokens;
        Error = error;
        ErrorPosition = errorPosition;
    }

    public bool Success { get; }

    public IReadOnlyList<FormatTokenSpan> Tokens { get; }

    /// <summary>Message of the first syntax error; null on success.</summary>
    public string? Error { get; }

    /// <summary>Index in the text where the error was found; -1 on success.</summary>
    public int ErrorPosition { get; }

    internal static FormatStringParseResult Ok(IReadOnlyList<FormatTokenSpan> tokens) => new(true, tokens, null, -1);

    internal static FormatStringParseResult Failed(string error, int position) => new(false, [], error, position);
}
