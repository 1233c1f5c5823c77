namespace Zenterel.Models.Filters;

/// <summary>The end of the text a 1-based position is counted from.</summary>
public enum StringScopeAnchor
{
    Left,
    Right,
}

/// <summary>
/// The characters of the target's text a string filter edits: the inclusive 1-based range
/// <see cref="From"/>..<see cref="To"/>, each counted from its anchor. The default (1 from the left to 1 from the
/// right) is the whole text. The rest of the text is kept as it is around the edited part.
/// </summary>
public sealed record StringApplyScope(
    int From = 1,
    StringScopeAnchor FromAnchor = StringScopeAnchor.Left,
    int To = 1,
    StringScopeAnchor ToAnchor = StringScopeAnchor.Right)
{
    public static StringApplyScope Whole { get; } = new();

    /// <summary>
    /// The 0-based start and length of the range in a text of <paramref name="textLength"/> characters. Reversed
    /// positions are swapped; positions past either end are clamped, so the range may be empty.
    /// </summary>
    public (int Start, int Length) Resolve(int textLength)
    {
        int first = _Index(From, FromAnchor, textLength);
        int last = _Index(To, ToAnchor, textLength);
        if (first > last)
        {
            (first, last) = (last, first);
        }

        int start = Math.Clamp(first, 0, textLength);
        int end = Math.Clamp(last + 1, start, textLength);
        return (start, end - start);
    }

    /// <summary>Replaces the range of <paramref name="text"/> with what <paramref name="edit"/> makes of it.</summary>
    public string Apply(string text, Func<string, string> edit)
    {
        ArgumentNullException.ThrowIfNull(text);
        ArgumentNullException.ThrowIfNull(edit);
        (int start, int length) = Resolve(text.Length);
        string edited = edit(text.Substring(start, length));
        return string.Concat(text.AsSpan(0, start), edited, text.AsSpan(start + length));
    }

    private static int _Index(int position, StringScopeAnchor anchor, int textLength) =>
        anchor == StringScopeAnchor.Right ? textLength - position : position - 1;
}
