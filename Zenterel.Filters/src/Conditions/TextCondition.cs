using Zenterel.Filters.Formatting;
using Zenterel.Filters.Formatting.FormatString;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Conditions;

/// <summary>A test on a rename item, compiled once per filter run.</summary>
public abstract record Condition
{
    /// <summary>The test, ready to run per item (its templates compiled).</summary>
    internal abstract Func<RenameItem, bool> Compile();
}

/// <summary>What a <see cref="TextCondition"/> checks; the first two read only the value.</summary>
public enum TextConditionTest
{
    IsEmpty,
    IsNotEmpty,
    Equal,
    NotEqual,
    Contains,
    NotContains,
    StartsWith,
    DoesNotStartWith,
}

public static class TextConditionTestExtensions
{
    /// <summary>True when the test compares the value with a second text.</summary>
    public static bool NeedsCompare(this TextConditionTest test) =>
        test is not (TextConditionTest.IsEmpty or TextConditionTest.IsNotEmpty);
}

/// <summary>
/// Tests the expanded <see cref="Value"/> template against the expanded <see cref="Compare"/> template (ignoring
/// case unless <see cref="CaseSensitive"/>).
/// </summary>
public sealed record TextCondition(string Value, TextConditionTest Test, string Compare, bool CaseSensitive) : Condition
{
    internal override Func<RenameItem, bool> Compile()
    {
        Formatter value = FormatStringCompiler.CompileOrFail(Value);
        Formatter compare = FormatStringCompiler.CompileOrLiteral(Compare);
        StringComparison comparison = CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
        TextConditionTest test = Test;
        return item =>
        {
            string text = value(item);
            string other = test.NeedsCompare() ? compare(item) : "";
            return test switch
            {
                TextConditionTest.IsEmpty => text.Length == 0,
                TextConditionTest.IsNotEmpty => text.Length > 0,
                TextConditionTest.Equal => string.Equals(text, other, comparison),
                TextConditionTest.NotEqual => !string.Equals(text, other, comparison),
                TextConditionTest.Contains => text.Contains(other, comparison),
                TextConditionTest.NotContains => !text.Contains(other, comparison),
                TextConditionTest.StartsWith => text.StartsWith(other, comparison),
                TextConditionTest.DoesNotStartWith => !text.StartsWith(other, comparison),
                _ => false,
            };
        };
    }
}
