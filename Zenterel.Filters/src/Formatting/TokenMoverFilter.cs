using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Formatting;

/// <summary>
/// Splits the text on the delimiter and moves token number TokenNumber (1-based) by MoveBy places (positive toward the
/// end), clamped to the first or last slot. An empty delimiter or a token number past the tokens leaves the text.
/// </summary>
[FilterPalette(FilterGroup.Formatting, "Token Mover")]
public sealed record TokenMoverFilter(FilterTarget Target, TokenMoverOptions Options, StringApplyScope Scope) : StringFilter(Target, Scope)
{
    public TokenMoverFilter()
        : this(new FileNameTarget(), new TokenMoverOptions("-", 1, 1), StringApplyScope.Whole)
    {
    }

    public override string Type => "TokenMover";

    protected override string Transform(string text, RenameItem item)
    {
        if (string.IsNullOrEmpty(Options.Delimiter))
        {
            return text;
        }

        List<string> tokens = [.. text.Split(Options.Delimiter)];
        int from = Options.TokenNumber - 1;
        if (from < 0 || from >= tokens.Count)
        {
            return text;
        }

        string token = tokens[from];
        tokens.RemoveAt(from);
        tokens.Insert(Math.Clamp(from + Options.MoveBy, 0, tokens.Count), token);
        return string.Join(Options.Delimiter, tokens);
    }
}
