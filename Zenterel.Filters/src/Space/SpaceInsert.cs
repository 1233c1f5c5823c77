using System.Text;

namespace Zenterel.Filters.Space;

/// <summary>Inserts the word separator before and/or after trigger characters (Space After, Space Around).</summary>
internal static class SpaceInsert
{
    /// <summary>
    /// A separator goes only between two characters, never at either end of the text nor next to a separator already
    /// there; with <paramref name="alphaNumOnly"/> the neighbour must also be a letter or digit.
    /// </summary>
    public static string Around(string text, string triggers, char separator, bool alphaNumOnly, bool before)
    {
        var result = new StringBuilder(text.Length);
        for (int i = 0; i < text.Length; i++)
        {
            bool trigger = triggers.Contains(text[i]);
            if (trigger && before && i > 0 && _Fits(text[i - 1], separator, alphaNumOnly) && !triggers.Contains(text[i - 1]))
            {
                result.Append(separator);
            }

            result.Append(text[i]);
            if (trigger && i + 1 < text.Length && _Fits(text[i + 1], separator, alphaNumOnly) && !triggers.Contains(text[i + 1]))
            {
                result.Append(separator);
            }
        }

        return result.ToString();
    }

    private static bool _Fits(char neighbour, char separator, bool alphaNumOnly) =>
        neighbour != separator && (!alphaNumOnly || char.IsLetterOrDigit(neighbour));
}
