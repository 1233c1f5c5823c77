using System.Text;

namespace Zenterel.Filters.Formatting.FormatString;

/// <summary>
/// The format-string grammar shared by the compiler, the validation and the editors.
/// <list type="bullet">
/// <item>Text is literal except for tokens <c>&lt;name&gt;</c> and <c>&lt;name:args&gt;</c>. The name is a letter
/// followed by letters, digits, '-' or '_' and ends at the first ':' (args may hold more colons).</item>
/// <item><c>&lt;&lt;</c> is a literal '&lt;'. A lone '&gt;' outside a token is literal.</item>
/// <item>Args end at the '&gt;' that balances the token: nested tokens (<c>&lt;if:cond=&lt;equals:a=&lt;file-extension&gt;,b=jpg&gt;,…&gt;</c>)
/// count, <c>&lt;&lt;</c> does not, and a double-quoted run (<c>""</c> for a quote) is skipped whole.</item>
/// </list>
/// </summary>
public static class FormatStringSyntax
{
    /// <summary>Checks the syntax and lists the top-level tokens. Unknown token names are not an error here.</summary>
    public static FormatStringParseResult TryValidate(string text)
    {
        ArgumentNullException.ThrowIfNull(text);
        return Parse(text, out _);
    }

    /// <summary>
    /// Parses <paramref name="text"/>; on success <paramref name="parts"/> holds literal strings and
    /// <see cref="FormatTokenSpan"/>s in text order.
    /// </summary>
    internal static FormatStringParseResult Parse(string text, out List<object> parts)
    {
        parts = [];
        var tokens = new List<FormatTokenSpan>();
        var literal = new StringBuilder();
        int i = 0;
        while (i < text.Length)
        {
            char c = text[i];
            if (c != '<')
            {
                literal.Append(c);
                i++;
                continue;
            }

            if (i + 1 < text.Length && text[i + 1] == '<')
            {
                literal.Append('<');
                i += 2;
                continue;
            }

            if (i + 1 >= text.Length || !IsNameStart(text[i + 1]))
                return FormatStringParseResult.Failed($"'<' at position {i + 1} must start a token name (write '<<' for a literal '<').", i);

            int nameStart = i + 1;
            int j = nameStart;
            while (j < text.Length && IsNameChar(text[j]))
                j++;
            string name = text[nameStart..j];
            string? args = null;
            int end;
            if (j < text.Length && text[j] == '>')
            {
                end = j + 1;
            }
            else if (j < text.Length && text[j] == ':')
            {
                int close = FindClose(text, j + 1, out string? error);
                if (close < 0)
                    return FormatStringParseResult.Failed(error ?? $"Token '<{name}' is not closed with '>'.", i);
                args = text[(j + 1)..close];
                end = close + 1;
            }
            else if (j >= text.Length)
            {
                return FormatStringParseResult.Failed($"Token '<{name}' is not closed with '>'.", i);
            }
            else
            {
                return FormatStringParseResult.Failed($"Unexpected '{text[j]}' after token name '{name}' at position {j + 1}.", j);
            }

            if (literal.Length > 0)
            {
                parts.Add(literal.ToString());
                literal.Clear();
            }

            var span = new FormatTokenSpan(i, end - i, name, FormatTokenCatalog.CanonicalNameOf(name), args);
            tokens.Add(span);
            parts.Add(span);
            i = end;
        }

        if (literal.Length > 0)
            parts.Add(literal.ToString());
        return FormatStringParseResult.Ok(tokens);
    }

    /// <summary>Positions of <paramref name="separator"/> in <paramref name="args"/> outside nested tokens and quotes.</summary>
    internal static List<int> TopLevelIndexesOf(string args, char separator)
    {
        var found = new List<int>();
        Scan(args, 0, (index, depth) =>
        {
            if (depth == 0 && args[index] == separator)
                found.Add(index);
            return true;
        }, out _);
        return found;
    }

    /// <summary>True when <paramref name="value"/> holds any of <paramref name="chars"/> outside its nested tokens.</summary>
    internal static bool HasTopLevelChar(string value, string chars)
    {
        bool hit = false;
        Scan(value, 0, (index, depth) =>
        {
            if (depth == 0 && chars.Contains(value[index]))
                hit = true;
            return !hit;
        }, out _);
        return hit;
    }

    internal static bool IsNameStart(char c) => char.IsAsciiLetter(c);

    internal static bool IsNameChar(char c) => char.IsAsciiLetterOrDigit(c) || c is '-' or '_';

    /// <summary>Index of the '&gt;' that closes args starting at <paramref name="start"/>, or -1.</summary>
    private static int FindClose(string text, int start, out string? error)
    {
        int close = -1;
        bool ok = Scan(text, start, (index, depth) =>
        {
            if (depth == 0 && text[index] == '>')
            {
                close = index;
                return false;
            }

            return true;
        }, out error);
        return ok ? close : -1;
    }

    /// <summary>
    /// Walks <paramref name="text"/> from <paramref name="start"/>, calling <paramref name="visit"/>(index, depth) for
    /// every character that is not inside quotes or a '&lt;&lt;' pair; depth counts the nested tokens open at that
    /// character (a token's own '&lt;' and its closing '&gt;' are visited at the outer depth). Stops when visit
    /// returns false. Returns false with <paramref name="error"/> for an unterminated quote.
    /// </summary>
    private static bool Scan(string text, int start, Func<int, int, bool> visit, out string? error)
    {
        error = null;
        int depth = 0;
        int i = start;
        while (i < text.Length)
        {
            char c = text[i];
            if (c == '"')
            {
                int j = i + 1;
                while (true)
                {
                    if (j >= text.Length)
                    {
                        error = $"Quote at position {i + 1} is not closed.";
                        return false;
                    }

                    if (text[j] == '"')
                    {
                        if (j + 1 < text.Length && text[j + 1] == '"')
                        {
                            j += 2;
                            continue;
                        }

                        break;
                    }

                    j++;
                }

                if (depth == 0 && !visit(i, depth))
                    return true;
                i = j + 1;
                continue;
            }

            if (c == '<' && i + 1 < text.Length && text[i + 1] == '<')
            {
                i += 2;
                continue;
            }

            if (c == '>' && depth > 0)
            {
                depth--;
                i++;
                continue;
            }

            if (!visit(i, depth))
                return true;
            if (c == '<' && i + 1 < text.Length && IsNameStart(text[i + 1]))
                depth++;
            i++;
        }

        return true;
    }
}
