/*
 * Checks the Space, Case and Trimming text filters by passing made-up names through
 * FilterTestFiles.Run and comparing the preview names with expected strings. _Run builds one
 * RenameItem per name and sets RenameListIndex to its list position. It runs the filters in the
 * order given, asserts that no item got a PreviewError, and returns each Preview.Name. In every
 * expected value the ".txt" ending is unchanged. Several tests chain two filters to show that an
 * earlier step changes how a later one behaves.
 */
using Zenterel.Filters.Case;
using Zenterel.Filters.Space;
using Zenterel.Filters.Trimming;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Tests.Filters;

/// <summary>The Space, Case and Trimming text filters, run through a FilterChain on items that need no files.</summary>
public class TextFiltersSpaceCaseTrimTests
{
    /// <summary>
    /// Shared target and scope handed to each filter that is built with explicit options here.
    /// </summary>
    private static readonly FileNameTarget s_Name = new();
    private static readonly StringApplyScope s_Whole = StringApplyScope.Whole;

    /// <summary>The preview names of items named <paramref name="names"/> (list index = position) after the chain.</summary>
    private static string[] _Run(string[] names, params BaseFilter[] filters)
    {
        // Only the file name part of each path matters, and this method creates no file there.
        // RenameListIndex is the list position, which lets the weird-case test give two equal
        // names different patterns.
        RenameItem[] items = [.. names.Select((name, index) =>
            new RenameItem(new FileMeta(Path.Combine(Path.GetTempPath(), "zenterel-text", name)) { RenameListIndex = index }))];
        FilterTestFiles.Run(items, filters);
        // Checked before the previews are read, so a filter that failed on an item shows up as an
        // error and not as a wrong name.
        Assert.All(items, item => Assert.Null(item.PreviewError));
        return [.. items.Select(item => item.Preview.Name)];
    }

    /// <summary>
    /// Single-name form: wraps the name in a one-element list and returns the only result.
    /// </summary>
    private static string _Run(string name, params BaseFilter[] filters) => _Run([name], filters)[0];

    /// <summary>
    /// Uses the default capitalize skip words; percent and fixedPlaces are varied only in the
    /// WeirdCase test.
    /// </summary>
    private static LettersCaseFilter _Case(LettersCaseMode mode, int percent = 50, bool fixedPlaces = false) =>
        new(s_Name, new LettersCaseOptions(mode, LettersCaseOptions.DefaultCapitalizeSkipWords, percent, fixedPlaces), s_Whole);

    [Fact]
    public void Space_filters_turn_names_into_what_their_editors_promise()
    {
        // With the defaults, both "_" and "%20" come out as a single space.
        Assert.Equal("my file name.txt", _Run("my_file%20name.txt", new SpaceCharacterFilter()));
        // A space is added only after the comma that has none; the existing ", " does not get a
        // second space.
        Assert.Equal("a, b, c.txt", _Run("a,b, c.txt", new SpaceAfterFilter(s_Name, new SpaceAfterOptions(",", false), s_Whole)));
        Assert.Equal("a - b.txt", _Run("a-b.txt", new SpaceAroundFilter()));
        Assert.Equal("myfilename.txt", _Run("my file name.txt", new RemoveSpacesFilter()));
        Assert.Equal("my file name.txt", _Run("my   file  name.txt", new ShrinkSpacesFilter()));
        // An uppercase run stays one word: "HTML" is kept together, and "F" starts a new word
        // because a lowercase letter follows it.
        Assert.Equal("My HTML File.txt", _Run("MyHTMLFile.txt", new SeparateCapitalizedTextFilter()));
    }

    [Fact]
    public void Space_character_becomes_the_separator_of_later_steps_and_no_separator_is_doubled()
    {
        // Replaces the listed space character with '_'. The next assertions show that later
        // filters in the same chain then treat '_' as the word separator.
        var underscore = new SpaceCharacterFilter(s_Name, new SpaceCharacterOptions('_', [" "]), s_Whole);

        Assert.Equal("My_File_Name.txt", _Run("my file name.txt", underscore, _Case(LettersCaseMode.Capitalize)));
        // SeparateCapitalizedTextFilter inserts '_' here instead of a space, because the earlier
        // step set the separator.
        Assert.Equal("Your_Old_File.txt", _Run("YourOldFile.txt", underscore, new SeparateCapitalizedTextFilter()));
        // AlphaNumOnly spaces each '-' that sits between letters, and the existing " - " keeps
        // single spaces on each side.
        Assert.Equal("rock - n - roll - live.txt", _Run("rock-n-roll - live.txt",
            new SpaceAroundFilter(s_Name, new SpaceAroundOptions("-", AlphaNumOnly: true), s_Whole)));
    }

    [Fact]
    public void Case_filters_turn_names_into_what_their_editors_promise()
    {
        Assert.Equal("MY FILE.txt", _Run("My file.txt", _Case(LettersCaseMode.UpperCase)));
        Assert.Equal("my file.txt", _Run("My FILE.txt", _Case(LettersCaseMode.LowerCase)));
        // FirstLetterUp raises only the first letter of the whole name and lowers the rest.
        Assert.Equal("Hello world.txt", _Run("hELLO WORLD.txt", _Case(LettersCaseMode.FirstLetterUp)));
        Assert.Equal("hELLO wORLD.txt", _Run("Hello World.txt", _Case(LettersCaseMode.InvertCase)));
        // A letter after ". " or "? " is raised, and every other letter is lowered, including
        // "ARE" and the "INE" of "fINE".
        Assert.Equal("Hello. How are you? Fine.txt", _Run("hello. how ARE you? fINE.txt", _Case(LettersCaseMode.SentenceCase)));
        // The default CapitalizeAfterFilter raises the letter after '(' but, judging by this
        // result, not the one after '-'.
        Assert.Equal("live (Acoustic)-Version.txt", _Run("live (acoustic)-version.txt", new CapitalizeAfterFilter()));
        // Listed words take the listed spelling ("AND" becomes "and", "rmx" becomes "RMX"), and
        // unlisted words keep theirs. "the" after ". " is raised because
        // AlwaysUppercaseSentenceStart is set.
        Assert.Equal("Song and Dance RMX. The end.txt", _Run("song AND Dance rmx. the end.txt",
            new CasingListFilter(s_Name, new CasingListOptions(["and", "RMX"], AlwaysUppercaseSentenceStart: true), s_Whole)));
        // Only the first letter of each word is raised; later letters are left alone, so "iPod"
        // becomes "IPod".
        Assert.Equal("The IPod Story.txt", _Run("the iPod story.txt", new UppercaseInitialsFilter()));
    }

    [Fact]
    public void Capitalize_keeps_skip_words_lower_case_except_the_first_word()
    {
        // "of" and "the" are default skip words and stay lower case in the middle of the name, but
        // the leading "the" is still capitalized.
        Assert.Equal("The Lord of the Rings.txt", _Run("the LORD OF THE rings.txt", _Case(LettersCaseMode.Capitalize)));
        // With only "of" in the skip list, "and" is capitalized, and the leading "of" is raised as
        // the first word.
        Assert.Equal("Of Mice And Men.txt", _Run("of mice and men.txt",
            new LettersCaseFilter(s_Name, new LettersCaseOptions(LettersCaseMode.Capitalize, "of", 50, false), s_Whole)));
    }

    [Fact]
    public void Sentence_case_and_casing_list_use_the_sentence_end_characters_set_by_an_earlier_step()
    {
        var semicolon = new SentenceEndCharactersFilter(new SentenceEndCharactersOptions(";"));

        // Traced: ';' ends a sentence and '.' does not, so only "One" and "Three" start sentences
        // and "two" is lowered.
        Assert.Equal("One. two; Three.txt", _Run("ONE. TWO; THREE.txt", semicolon, _Case(LettersCaseMode.SentenceCase)));
        Assert.Equal("Intro; Live.txt", _Run("intro; live.txt", semicolon, new CasingListFilter()));
        // Without the earlier step the roles swap: '.' ends a sentence, so "Two" is raised and
        // "three" after ';' is lowered.
        Assert.Equal("One. Two; three.txt", _Run("ONE. TWO; THREE.txt", _Case(LettersCaseMode.SentenceCase)));
    }

    [Fact]
    public void Weird_case_follows_the_percentage_and_fixed_places_repeat_the_pattern_across_files()
    {
        // Two identical names, which _Run places at list indexes 0 and 1.
        string[] names = ["abcdefghijklmnopqrst.txt", "abcdefghijklmnopqrst.txt"];

        // At 100 percent every letter becomes upper case; the next line shows that 0 percent makes
        // every letter lower case.
        Assert.Equal("ABCDEFGHIJKLMNOPQRST.txt", _Run(names[0], _Case(LettersCaseMode.WeirdCase, percent: 100)));
        Assert.Equal("abcdefghijklmnopqrst.txt", _Run("ABCDEFGHIJKLMNOPQRST.txt", _Case(LettersCaseMode.WeirdCase, percent: 0)));
        string[] fixedPlaces = _Run(names, _Case(LettersCaseMode.WeirdCase, fixedPlaces: true));
        string[] perIndex = _Run(names, _Case(LettersCaseMode.WeirdCase));
        Assert.Equal(fixedPlaces[0], fixedPlaces[1]);
        Assert.NotEqual(perIndex[0], perIndex[1]);
        Assert.All(perIndex.Concat(fixedPlaces), name => Assert.Equal(names[0], name, ignoreCase: true));
    }

    [Fact]
    public void Trimming_filters_turn_names_into_what_their_editors_promise()
    {
        var three = new CountFilterOptions(3);

        // Count 3 on "holiday": ExtractLeft keeps "hol", ExtractRight keeps "day", TrimLeft drops
        // "hol" to leave "iday", and TrimRight drops "day" to leave "holi".
        Assert.Equal("hol.txt", _Run("holiday.txt", new ExtractLeftFilter(s_Name, three, s_Whole)));
        Assert.Equal("day.txt", _Run("holiday.txt", new ExtractRightFilter(s_Name, three, s_Whole)));
        Assert.Equal("iday.txt", _Run("holiday.txt", new TrimLeftFilter(s_Name, three, s_Whole)));
        Assert.Equal("holi.txt", _Run("holiday.txt", new TrimRightFilter(s_Name, three, s_Whole)));
        // A count of 30, larger than the 7-letter name, keeps the whole name.
        Assert.Equal("holiday.txt", _Run("holiday.txt", new ExtractLeftFilter().WithOptions(new CountFilterOptions(30))));
        // Only the leading or only the trailing spaces before the extension are removed; inner
        // spaces stay.
        Assert.Equal("a b  .txt", _Run("  a b  .txt", new StripSpacesLeftFilter()));
        Assert.Equal("  a b.txt", _Run("  a b  .txt", new StripSpacesRightFilter()));
        // By default the runs of '-' shrink to one each. With the '\0' option set on the next
        // line, nothing shrinks.
        Assert.Equal("a-b-c.txt", _Run("a---b--c.txt", new ShrinkDuplicateCharactersFilter()));
        Assert.Equal("a---b.txt", _Run("a---b.txt",
            new ShrinkDuplicateCharactersFilter(s_Name, new ShrinkDuplicateCharactersOptions('\0'), s_Whole)));
        // The default TrimBetweenFilter removes "bcd" from "abcdef".
        Assert.Equal("aef.txt", _Run("abcdef.txt", new TrimBetweenFilter()));
    }

    [Fact]
    public void Trim_between_counts_from_the_right_swaps_reversed_ends_and_clamps_past_the_text()
    {
        // Local helper that builds a TrimBetweenFilter from two positions, each with a count and
        // the side it counts from.
        TrimBetweenFilter Between(int from, Side fromSide, int to, Side toSide) =>
            new(s_Name, new TrimBetweenFilterOptions(new Position(from, fromSide), new Position(to, toSide)), s_Whole);

        // Right positions count from the end: 2 from the right is 'e' and 1 from the right is 'f'.
        // The ends come in reversed, are swapped, and "ef" is removed.
        Assert.Equal("abcd.txt", _Run("abcdef.txt", Between(2, Side.Right, 1, Side.Right)));
        // 2 from the right is 'e' and 2 from the left is 'b'; after swapping, "bcde" is removed,
        // leaving "af".
        Assert.Equal("af.txt", _Run("abcdef.txt", Between(2, Side.Right, 2, Side.Left)));
        // 99 is past the 6-letter name, so the end is clamped to the last letter and "bcdef" is
        // removed.
        Assert.Equal("a.txt", _Run("abcdef.txt", Between(2, Side.Left, 99, Side.Left)));
    }
}
