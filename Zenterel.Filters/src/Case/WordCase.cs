namespace Zenterel.Filters.Case;

/// <summary>Letter-case helpers shared by the Case filters.</summary>
internal static class WordCase
{
    /// <summary>Upper-cases the first letter of <paramref name="word"/> and leaves the rest as it is.</summary>
    public static string UpperFirstLetter(string word)
    {
        int i = 0;
        while (i < word.Length && !char.IsLetter(word[i]))
        {
            i++;
        }

        return i == word.Length ? word : string.Concat(word.AsSpan(0, i), char.ToUpperInvariant(word[i]).ToString(), word.AsSpan(i + 1));
    }

    /// <summary>Applies <paramref name="edit"/> to each word between the separators (the first word is index 0).</summary>
    public static string EachWord(string text, char separator, Func<string, int, string> edit) =>
        string.Join(separator, text.Split(separator).Select(edit));

    /// <summary>
    /// Upper-cases the first letter of the text and the first letter after each sentence-end character.
    /// </summary>
    public static string UpperSentenceStarts(string text, string sentenceEndChars)
    {
        char[] chars = text.ToCharArray();
        bool start = true;
        for (int i = 0; i < chars.Length; i++)
        {
            if (start && char.IsLetter(chars[i]))
            {
                chars[i] = char.ToUpperInvariant(chars[i]);
                start = false;
            }
            else if (sentenceEndChars.Contains(chars[i]))
            {
                start = true;
            }
            else if (char.IsLetterOrDigit(chars[i]))
            {
                start = false;
            }
        }

        return new string(chars);
    }
}
