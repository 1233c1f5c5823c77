using System.Text;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Replace;

/// <summary>
/// The characters to clean: each of <see cref="CustomCharsToRemove"/>, plus the characters Windows forbids in file
/// names when <see cref="RemoveIllegalChars"/> is set. Each is deleted, or replaced with <see cref="ReplaceWith"/>
/// when that is not empty.
/// </summary>
public sealed record CleanerOptions(bool RemoveIllegalChars, string CustomCharsToRemove, string ReplaceWith);

/// <summary>Removes or replaces the listed characters.</summary>
[FilterPalette(FilterGroup.Replace, "Cleaner")]
public sealed record CleanerFilter(FilterTarget Target, CleanerOptions Options, StringApplyScope Scope) : StringFilter(Target, Scope)
{
    /// <summary>Illegal in Windows file names; the same fixed set on every OS.</summary>
    private const string IllegalChars = "\\/:*?\"<>|";

    public CleanerFilter()
        : this(new FileNameTarget(), new CleanerOptions(RemoveIllegalChars: true, CustomCharsToRemove: "", ReplaceWith: ""), StringApplyScope.Whole)
    {
    }

    public override string Type => "Cleaner";

    protected override string Transform(string text, RenameItem item)
    {
        string chars = (Options.CustomCharsToRemove ?? "") + (Options.RemoveIllegalChars ? IllegalChars : "");
        var result = new StringBuilder(text.Length);
        foreach (char c in text)
        {
            if (chars.Contains(c))
            {
                result.Append(Options.ReplaceWith);
            }
            else
            {
                result.Append(c);
            }
        }

        return result.ToString();
    }
}
