using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Space;

/// <summary>
/// Replaces each of the listed strings with the space character, and makes that character the item's word separator
/// for the later steps (Capitalize, Space After/Around, Separate Capitalized Text …).
/// </summary>
[FilterPalette(FilterGroup.Space, "Space Character")]
public sealed record SpaceCharacterFilter(FilterTarget Target, SpaceCharacterOptions Options, StringApplyScope Scope)
    : StringFilter(Target, Scope)
{
    public SpaceCharacterFilter()
        : this(new FileNameTarget(), new SpaceCharacterOptions(' ', ["_", "%20"]), StringApplyScope.Whole)
    {
    }

    public override string Type => "SpaceCharacter";

    protected override string Transform(string text, RenameItem item)
    {
        item.WordSeparator = Options.SpaceChar;
        string separator = Options.SpaceChar.ToString();
        foreach (string token in Options.Replacements.Where(token => token.Length > 0))
        {
            text = text.Replace(token, separator, StringComparison.Ordinal);
        }

        return text;
    }
}
