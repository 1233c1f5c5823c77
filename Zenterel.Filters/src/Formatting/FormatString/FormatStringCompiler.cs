using Zenterel.Filters.Formatting.Tokens;

namespace Zenterel.Filters.Formatting.FormatString;

/// <summary>
/// Turns a format string (<see cref="FormatStringSyntax"/>) into a <see cref="Formatter"/>: literal parts are copied,
/// each token is compiled once through its <see cref="IFormatToken"/> and run per item.
/// </summary>
public static class FormatStringCompiler
{
    /// <summary>Expands to "" for every item.</summary>
    internal static readonly Formatter EmptyFormatter = static _ => string.Empty;

    /// <summary>
    /// Compiles <paramref name="text"/>; throws <see cref="FormatStringException"/> for a syntax error, an unknown
    /// token or arguments a token rejects.
    /// </summary>
    internal static Formatter Compile(string text)
    {
        ArgumentNullException.ThrowIfNull(text);
        FormatStringParseResult parsed = FormatStringSyntax.Parse(text, out List<object> parts);
        if (!parsed.Success)
            throw new FormatStringException($"Format string '{text}': {parsed.Error}");

        var formatters = new List<Formatter>(parts.Count);
        foreach (object part in parts)
        {
            if (part is string literal)
            {
                formatters.Add(_ => literal);
                continue;
            }

            var span = (FormatTokenSpan)part;
            if (!FormatTokenCatalog.TryGet(span.Name, out var entry))
                throw new FormatStringException($"Unknown token '<{span.Name}>' in format string '{text}'.");
            try
            {
                formatters.Add(entry.Token.Compile(span.Args ?? string.Empty));
            }
            catch (Exception error) when (error is FormatException or ArgumentException)
            {
                throw new FormatStringException($"Token '<{span.Name}>': {error.Message}", error);
            }
        }

        return formatters.Count switch
        {
            0 => EmptyFormatter,
            1 when parts[0] is string => formatters[0],
            1 => item => formatters[0](item) ?? string.Empty,
            _ => item =>
            {
                var pieces = new string[formatters.Count];
                for (int i = 0; i < pieces.Length; i++)
                    pieces[i] = formatters[i](item) ?? string.Empty;
                return string.Concat(pieces);
            },
        };
    }

    /// <summary>
    /// Like <see cref="Compile"/>, but text that does not compile expands to itself unchanged; null or "" gives
    /// <see cref="EmptyFormatter"/>.
    /// </summary>
    internal static Formatter CompileOrLiteral(string? text)
    {
        if (string.IsNullOrEmpty(text))
            return EmptyFormatter;
        try
        {
            return Compile(text);
        }
        catch (FormatStringException)
        {
            return _ => text;
        }
    }

    /// <summary>
    /// For text its editor checks strictly: like <see cref="CompileOrLiteral"/>, but text that does not compile fails
    /// each item with the message the editor shows.
    /// </summary>
    internal static Formatter CompileOrFail(string? text)
    {
        if (string.IsNullOrEmpty(text))
            return EmptyFormatter;
        try
        {
            return Compile(text);
        }
        catch (FormatStringException error)
        {
            return _ => throw new FormatStringException(error.Message);
        }
    }

    /// <summary>
    /// What a format-string editor shows for <paramref name="text"/> under <paramref name="mode"/>: null when the text is
    /// fine, otherwise the message.
    /// <list type="bullet">
    /// <item><see cref="FormatStringValidationMode.None"/>: never checked.</item>
    /// <item>Strict family (<c>Always</c>, <c>Strict</c>, <c>FormatStringProperty</c>, <c>Optional</c>,
    /// <c>EmptyStringAllowed</c>, <c>StrictHintForAudioTagSetter</c>): the text must compile (empty text is fine).</item>
    /// <item>Lenient family (<c>WhenLikelyTokens</c>, <c>Lenient</c>, <c>Relaxed</c>, <c>NameResolutionPreferred</c>,
    /// <c>Pattern</c>): the filter uses text that does not compile literally (<see cref="CompileOrLiteral"/>), so only text
    /// that likely holds tokens (<see cref="FormatTokenCatalog.LikelyHoldsTokens"/>) must compile.</item>
    /// <item><see cref="FormatStringValidationMode.ReplaceList"/>: one <c>pattern =&gt; replacement</c> per line; each
    /// replacement must compile.</item>
    /// </list>
    /// </summary>
    public static string? Validate(string? text, FormatStringValidationMode mode)
    {
        if (string.IsNullOrEmpty(text) || mode == FormatStringValidationMode.None)
            return null;

        switch (mode)
        {
            case FormatStringValidationMode.WhenLikelyTokens:
            case FormatStringValidationMode.Lenient:
            case FormatStringValidationMode.Relaxed:
            case FormatStringValidationMode.NameResolutionPreferred:
            case FormatStringValidationMode.Pattern:
                return FormatTokenCatalog.LikelyHoldsTokens(text) ? _CompileError(text) : null;
            case FormatStringValidationMode.ReplaceList:
                foreach (string line in text.Split('\n'))
                {
                    int arrow = line.IndexOf("=>", StringComparison.Ordinal);
                    if (arrow >= 0 && _CompileError(line[(arrow + 2)..].Trim()) is { } error)
                        return error;
                }

                return null;
            default:
                return _CompileError(text);
        }
    }

    private static string? _CompileError(string text)
    {
        try
        {
            Compile(text);
            return null;
        }
        catch (FormatStringException error)
        {
            return error.Message;
        }
    }
}
