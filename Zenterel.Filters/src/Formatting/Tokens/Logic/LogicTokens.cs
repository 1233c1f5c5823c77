/*
 * Holds the condition and comparison tokens for format strings. LogicTokenOptions compiles each
 * named option into its own formatter at compile time, and each token combines those formatters in
 * the closure it returns. The tests (isempty, equals, contains, startswith) yield "true" or "".
 * The if and default tokens only check for empty text, so any test can nest inside their options.
 * A missing required option fails when the format string is compiled, not per item.
 */
using Zenterel.Filters.Formatting.FormatString;

namespace Zenterel.Filters.Formatting.Tokens.Logic;

/// <summary>
/// The Logic group. Every option value is itself a format string, compiled once and expanded per item. A test token
/// expands to <see cref="True"/> when it holds and to "" when not, so <c>if</c> can treat any non-empty text as true.
/// </summary>
internal static class LogicTokenOptions
{
    internal const string True = "true";

    internal const string GroupPath = "Logic";

    /// <summary>The value of <paramref name="key"/> compiled as a format string; a missing required key throws.</summary>
    internal static Formatter Compile(IFormatToken token, Dictionary<string, string> options, string key, bool required = true)
    {
        if (options.TryGetValue(key, out var value))
            return FormatStringCompiler.Compile(value);
        if (required)
            throw new FormatStringException($"{FormatOptionsParsing.TokenDisplayName(token)}: option '{key}' is required.");
        return FormatStringCompiler.EmptyFormatter;
    }
}

/// <summary><c>if:cond=…,then=…,else=…</c>: <c>then</c> when <c>cond</c> expands to non-empty text, else <c>else</c>.</summary>
[FormatTokenInfo("If", LogicTokenOptions.GroupPath, "Choose between two values by a condition", "if:cond=<equals:a=<file-extension>,b=jpg>,then=photo,else=other")]
internal sealed class IfToken : IFormatToken
{
    public IReadOnlyList<string> Names { get; } = ["if"];

    public Formatter Compile(string tokenArgs)
    {
        var options = FormatOptionsParsing.ParseNamed(tokenArgs, this, "cond", "then", "else");
        Formatter cond = LogicTokenOptions.Compile(this, options, "cond");
        Formatter then = LogicTokenOptions.Compile(this, options, "then", required: false);
        Formatter otherwise = LogicTokenOptions.Compile(this, options, "else", required: false);
        // Only the chosen branch is expanded for an item. A cond whose text is the literal word
        // false is still non-empty, so it selects then; only "" selects else.
        return item => string.IsNullOrEmpty(cond(item)) ? otherwise(item) : then(item);
    }
}

/// <summary><c>default:value=…,fallback=…</c>: the value, or the fallback when the value expands to "".</summary>
[FormatTokenInfo("Default", LogicTokenOptions.GroupPath, "A value, or a fallback when it is empty", "default:value=<file-extension>,fallback=none")]
internal sealed class DefaultToken : IFormatToken
{
    public IReadOnlyList<string> Names { get; } = ["default"];

    public Formatter Compile(string tokenArgs)
    {
        var options = FormatOptionsParsing.ParseNamed(tokenArgs, this, "value", "fallback");
        Formatter value = LogicTokenOptions.Compile(this, options, "value");
        Formatter fallback = LogicTokenOptions.Compile(this, options, "fallback", required: false);
        // value is expanded once and its text reused, and fallback is expanded only when that text
        // is empty: value "" with fallback=none gives "none".
        return item => value(item) is { Length: > 0 } text ? text : fallback(item);
    }
}

/// <summary><c>isempty:value=…</c>: true when the value expands to "".</summary>
[FormatTokenInfo("Is Empty", LogicTokenOptions.GroupPath, "True when a value is empty", "isempty:value=<file-name>")]
internal sealed class IsEmptyToken : IFormatToken
{
    public IReadOnlyList<string> Names { get; } = ["isempty"];

    public Formatter Compile(string tokenArgs)
    {
        var options = FormatOptionsParsing.ParseNamed(tokenArgs, this, "value");
        Formatter value = LogicTokenOptions.Compile(this, options, "value");
        // A value of only spaces is not empty here, so it gives "".
        return item => string.IsNullOrEmpty(value(item)) ? LogicTokenOptions.True : string.Empty;
    }
}

/// <summary>Two-operand text tests with an optional <c>caseSensitive=true</c> (default: ignore case).</summary>
internal abstract class LogicCompareTokenBase(string name, string leftKey, string rightKey) : IFormatToken
{
    public IReadOnlyList<string> Names { get; } = [name];

    public Formatter Compile(string tokenArgs)
    {
        // The two operand keys differ per subclass (a and b, text and value, text and prefix);
        // left is always the first and right the second.
        var options = FormatOptionsParsing.ParseNamed(tokenArgs, this, leftKey, rightKey, "caseSensitive");
        Formatter left = LogicTokenOptions.Compile(this, options, leftKey);
        Formatter right = LogicTokenOptions.Compile(this, options, rightKey);
        // caseSensitive defaults to false, so equals:a=JPG,b=jpg gives "true" unless
        // caseSensitive=true picks ordinal comparison.
        var comparison = FormatOptionsParsing.GetBool(options, "caseSensitive", false, this)
            ? StringComparison.Ordinal
            : StringComparison.OrdinalIgnoreCase;
        // A null expansion on either side is replaced by "", so Test always receives two non-null
        // strings.
        return item => Test(left(item) ?? string.Empty, right(item) ?? string.Empty, comparison) ? LogicTokenOptions.True : string.Empty;
    }

    protected abstract bool Test(string left, string right, StringComparison comparison);
}

[FormatTokenInfo("Equals", LogicTokenOptions.GroupPath, "True when A equals B", "equals:a=<file-extension>,b=jpg")]
internal sealed class EqualsToken() : LogicCompareTokenBase("equals", "a", "b")
{
    protected override bool Test(string left, string right, StringComparison comparison) => string.Equals(left, right, comparison);
}

[FormatTokenInfo("Contains", LogicTokenOptions.GroupPath, "True when the text contains the value", "contains:text=<file-name>,value=test")]
internal sealed class ContainsToken() : LogicCompareTokenBase("contains", "text", "value")
{
    /// <summary>
    /// An empty value is contained in every text, so contains with value expanding to "" gives
    /// "true".
    /// </summary>
    protected override bool Test(string left, string right, StringComparison comparison) => left.Contains(right, comparison);
}

[FormatTokenInfo("Starts With", LogicTokenOptions.GroupPath, "True when the text starts with the prefix", "startswith:text=<file-name>,prefix=DSC")]
internal sealed class StartsWithToken() : LogicCompareTokenBase("startswith", "text", "prefix")
{
    /// <summary>
    /// As with contains, an empty prefix matches every text.
    /// </summary>
    protected override bool Test(string left, string right, StringComparison comparison) => left.StartsWith(right, comparison);
}
