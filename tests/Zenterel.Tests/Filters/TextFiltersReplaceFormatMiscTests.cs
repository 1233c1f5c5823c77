/*
 * Checks the Replace, Formatting, Conditions and Misc text filters on items built from paths
 * alone, with no files on disk. Items numbers each item the way the Rename List does: list index
 * and total, index within its folder and folder size. Counters and other list-aware filters read
 * these numbers. Run applies the filters, fails on any preview error and returns the preview names
 * with their extensions. Most filters target only the file name, so the extension stays put.
 */
using Zenterel.Filters.Conditions;
using Zenterel.Filters.Formatting;
using Zenterel.Filters.Misc;
using Zenterel.Filters.Replace;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Tests.Filters;

/// <summary>The Replace, Formatting and Misc text filters run through a FilterChain on items made from paths (no disk).</summary>
public class TextFiltersReplaceFormatMiscTests
{
    private static readonly string s_Root = Path.Combine(Path.GetTempPath(), "zenterel-names");
    private static readonly FileNameTarget s_Name = new();

    /// <summary>Items the way the Rename List numbers them: list index and count, index and count within the folder.</summary>
    private static List<RenameItem> Items(params string[] relativePaths)
    {
        // For "A/f1.txt" through "A/f12.txt" followed by "B/g1.txt" and "B/g2.txt", g2 gets
        // InFolderIndex 1 (one earlier item in B) and sibling count 2.
        string[] folders = [.. relativePaths.Select(p => Path.GetDirectoryName(p) ?? "")];
        return [.. relativePaths.Select((p, i) => new RenameItem(new FileMeta(Path.Combine(s_Root, p))
        {
            RenameListIndex = i,
            RenameListTotalCount = relativePaths.Length,
            InFolderIndex = folders.Take(i).Count(f => f == folders[i]),
            RenameListFolderSiblingCount = folders.Count(f => f == folders[i]),
        }))];
    }

    private static string[] Run(List<RenameItem> items, params BaseFilter[] filters)
    {
        FilterTestFiles.Run(items, filters);
        Assert.All(items, item => Assert.Null(item.PreviewError));
        return [.. items.Select(item => item.Preview.Name)];
    }

    private static string Run(string name, params BaseFilter[] filters) => Run(Items(name), filters)[0];

    private static ReplacerFilter Replacer(string search, string replace, ReplacerMode mode = ReplacerMode.Literal, bool caseSensitive = false, bool replaceAll = true, bool wholeWord = false) =>
        new(s_Name, new ReplacerOptions(search, replace, new ReplacerMatchOptions(mode, caseSensitive, replaceAll, wholeWord)), StringApplyScope.Whole);

    [Fact]
    public void Replace_group_cleans_replaces_and_applies_a_list_in_order()
    {
        string name = Run(
            "my--file name?.txt",
            new CleanerFilter(s_Name, new CleanerOptions(RemoveIllegalChars: true, "-", ""), StringApplyScope.Whole),
            new ReplacerFilter(s_Name, new ReplacerOptions("FILE", "doc", ReplacerMatchOptions.ForReplacer), StringApplyScope.Whole),
            new ReplaceListFilter(s_Name, new ReplaceListOptions([new("my", "our"), new(" name", ""), new("doc", "<file-extension>-doc")], ReplacerMatchOptions.ForReplaceList), StringApplyScope.Whole));

        Assert.Equal("ourtxt-doc.txt", name);
        Assert.Equal("a_b.txt", Run("a b.txt", new CleanerFilter(s_Name, new CleanerOptions(false, " ", "_"), StringApplyScope.Whole)));
    }

    [Fact]
    public void Replacer_modes_differ_in_what_they_match()
    {
        Assert.Equal("beta-alpha.txt", Run("alpha-beta.txt", Replacer(@"(\w+)-(\w+)", "$2-$1", ReplacerMode.Regex)));
        // In Regex mode the '.' matches any character, so both "abc" and "a.c" are replaced.
        // Literal and Wildcard modes match only "a.c".
        Assert.Equal("- -.txt", Run("abc a.c.txt", Replacer("a.c", "-", ReplacerMode.Regex)));
        Assert.Equal("abc -.txt", Run("abc a.c.txt", Replacer("a.c", "-")));
        Assert.Equal("abc -.txt", Run("abc a.c.txt", Replacer("a.c", "-", ReplacerMode.Wildcard)));
        Assert.Equal("- -.txt", Run("abc adc.txt", Replacer("a?c", "-", ReplacerMode.Wildcard)));
        // "a*c" spans "abcabc" as one match, so the * takes as much as it can.
        Assert.Equal("x-y.txt", Run("xabcabcy.txt", Replacer("a*c", "-", ReplacerMode.Wildcard)));
        Assert.Equal("X ant and X.txt", Run("an ant and an.txt", Replacer("an", "X", wholeWord: true)));
        Assert.Equal("ab X.txt", Run("ab Ab.txt", Replacer("Ab", "X", caseSensitive: true)));
        Assert.Equal("X X.txt", Run("ab Ab.txt", Replacer("Ab", "X")));
        // An empty search string leaves the name unchanged rather than matching everywhere.
        Assert.Equal("baa.txt", Run("aaa.txt", Replacer("a", "b", replaceAll: false)));
        Assert.Equal("aaa.txt", Run("aaa.txt", Replacer("", "b")));

        List<RenameItem> halfTyped = Items("a(b.txt");
        FilterTestFiles.Run(halfTyped, Replacer("(", "-", ReplacerMode.Regex));
        // "(" is not a valid regex, so the item gets a preview error. As a wildcard it is a plain
        // character.
        Assert.Equal(RenameStatus.PreviewError, halfTyped[0].Status);
        Assert.Equal("a-b.txt", Run("a(b.txt", Replacer("(", "-", ReplacerMode.Wildcard)));
    }

    [Fact]
    public void Counter_pads_to_the_list_or_folder_width_and_places_itself()
    {
        string[] paths = [.. Enumerable.Range(1, 12).Select(i => Path.Combine("A", $"f{i}.txt")), Path.Combine("B", "g1.txt"), Path.Combine("B", "g2.txt")];
        CounterFilter Counter(bool perFolder) => new(s_Name, new CounterFilter().Options with { ResetPerFolder = perFolder }, StringApplyScope.Whole);

        string[] global = Run(Items(paths), Counter(false));
        // Default counter: 14 items give width 2, with the number placed in front of the name and
        // separated by a space.
        Assert.Equal(["01 f1.txt", "12 f12.txt", "13 g1.txt", "14 g2.txt"], [global[0], global[11], global[12], global[13]]);

        string[] perFolder = Run(Items(paths), Counter(true));
        // With a reset per folder, folder A's 12 items keep two digits, while B's 2 items restart
        // at 1 with one digit.
        Assert.Equal(["01 f1.txt", "12 f12.txt", "1 g1.txt", "2 g2.txt"], [perFolder[0], perFolder[11], perFolder[12], perFolder[13]]);

        var custom = new CounterOptions(0, 5, CounterLeadingZerosMode.Custom, 3, false, CounterPosition.Append, "_");
        // With start 0 and step 5, the third item gets 0 + 2×5 = 10, padded to 3 digits and
        // appended after "_".
        Assert.Equal("c_010.txt", Run(Items("a.txt", "b.txt", "c.txt"), new CounterFilter(s_Name, custom, StringApplyScope.Whole))[2]);
        Assert.Equal("5.txt", Run("name.txt", new CounterFilter(s_Name, custom with { Start = 5, LeadingZerosMode = CounterLeadingZerosMode.None, Position = CounterPosition.Replace }, StringApplyScope.Whole)));
    }

    [Fact]
    public void Formatting_group_inserts_lists_moves_tokens_and_formats()
    {
        InserterFilter Insert(string text, int position, InserterOrigin origin, bool overwrite = false) =>
            new(s_Name, new InserterOptions(text, position, origin, overwrite), StringApplyScope.Whole);
        // Positions are counted from 1. Position 3 from the start inserts before the third
        // character, giving "ph" + "-x-" + "oto". Counted from the end, 1 appends, 2 goes before
        // the last character, and 99 clamps to the start.
        Assert.Equal("ph-x-oto.jpg", Run("photo.jpg", Insert("-x-", 3, InserterOrigin.Beginning)));
        Assert.Equal("photo_jpg.jpg", Run("photo.jpg", Insert("_<file-extension>", 1, InserterOrigin.End)));
        Assert.Equal("phot-o.jpg", Run("photo.jpg", Insert("-", 2, InserterOrigin.End)));
        Assert.Equal("-photo.jpg", Run("photo.jpg", Insert("-", 99, InserterOrigin.End)));
        // Overwrite replaces as many characters as the inserted text has, so "AB" replaces "ph".
        Assert.Equal("ABoto.jpg", Run("photo.jpg", Insert("AB", 1, InserterOrigin.Beginning, overwrite: true)));

        string[] listed = Run(Items("a.txt", "b.txt", "c.txt"), new NameListFilter(s_Name, new NameListOptions(["one", "two"], "[", "]"), StringApplyScope.Whole));
        // The list has two names and there are three items, so the third item keeps its name. Each
        // listed name is wrapped in the given prefix and suffix.
        Assert.Equal(["[one].txt", "[two].txt", "c.txt"], listed);

        TokenMoverFilter Move(int token, int by) => new(s_Name, new TokenMoverOptions("-", token, by), StringApplyScope.Whole);
        // Tokens split on "-" are counted from 1. Token 3 moved by -2 becomes first. Moving token
        // 1 by 5 clamps to the end. Token 4 does not exist, so the name is left unchanged.
        Assert.Equal("Title-Artist-Album.mp3", Run("Artist-Album-Title.mp3", Move(3, -2)));
        Assert.Equal("Album-Title-Artist.mp3", Run("Artist-Album-Title.mp3", Move(1, 5)));
        Assert.Equal("Artist-Album-Title.mp3", Run("Artist-Album-Title.mp3", Move(4, 1)));

        Assert.Equal("mp3 - song.mp3", Run("song.mp3", new FormatterFilter(s_Name, new FormatterOptions("<file-extension> - <file-name>"), StringApplyScope.Whole)));
        // An empty template leaves the name unchanged.
        Assert.Equal("song.mp3", Run("song.mp3", new FormatterFilter(s_Name, new FormatterOptions(""), StringApplyScope.Whole)));

        List<RenameItem> halfTyped = Items("song.mp3");
        FilterTestFiles.Run(halfTyped, new FormatterFilter(s_Name, new FormatterOptions("_<file-"), StringApplyScope.Whole));
        Assert.Contains("Token '<file-' is not closed with '>'", halfTyped[0].PreviewError?.DisplayMessage);
        // The Formatter reports an unclosed token, but the same text in a replacement is kept as
        // literal text.
        Assert.Equal("a_<file-.mp3", Run("song.mp3", Replacer("song", "a_<file-")));
    }

    [Fact]
    public void IfElse_takes_the_branch_the_condition_picks_and_an_empty_branch_leaves_the_name()
    {
        Assert.Equal(["Photo - beach.JPG", "notes.txt"], Run(Items("beach.JPG", "notes.txt"), new IfElseFilter()));

        // The condition is case-sensitive. "DSC001" starts with DSC, so it gets the else branch,
        // "camera". "dsc002" does not, so it gets "other".
        var startsWith = new IfElseOptions(new TextCondition("<file-name>", TextConditionTest.DoesNotStartWith, "DSC", CaseSensitive: true), "other", "camera");
        Assert.Equal(["camera.jpg", "other.jpg"], Run(Items("DSC001.jpg", "dsc002.jpg"), new IfElseFilter(s_Name, startsWith, StringApplyScope.Whole)));

        // An emptiness test needs no comparison text, while a contains test does.
        Assert.False(TextConditionTest.IsNotEmpty.NeedsCompare());
        Assert.True(TextConditionTest.NotContains.NeedsCompare());
    }

    [Fact]
    public void FixLeadingZeros_pads_trims_and_stops_after_the_max_count()
    {
        FixLeadingZerosFilter Fix(int width, int maxCount, bool removeExtra = false, bool wholeWord = false) =>
            new(s_Name, new FixLeadingZerosOptions(width, maxCount, removeExtra, wholeWord), StringApplyScope.Whole);

        // A max count of 0 pads every number. "012" already has three digits.
        Assert.Equal("007 - 012 - 003.txt", Run("7 - 012 - 3.txt", Fix(3, 0)));
        Assert.Equal("disc 012 track 009 part 4.txt", Run("disc 12 track 009 part 4.txt", Fix(3, 1)));
        // Only changed numbers count toward the max count. With 1, only 12 changes. With 2, 12 and
        // 4 change, and 009 does not use up a slot.
        Assert.Equal("disc 012 track 009 part 004.txt", Run("disc 12 track 009 part 4.txt", Fix(3, 2)));
        // RemoveExtra trims "0007" to "007". WholeWord skips the digit inside "doc1".
        Assert.Equal("007 doc1.txt", Run("0007 doc1.txt", Fix(3, 0, removeExtra: true, wholeWord: true)));
        // "12345" has no leading zeros to trim, so it stays longer than the width.
        Assert.Equal("12345.txt", Run("12345.txt", Fix(3, 0, removeExtra: true)));
    }

    [Fact]
    public void Misc_group_strips_brackets_and_moves_into_a_subfolder()
    {
        StripParenthesesFilter Strip(ParenthesisType type, bool contents, bool ignoreQuoted = false) =>
            new(s_Name, new StripParenthesesOptions(type, contents, ignoreQuoted), StringApplyScope.Whole);
        // The nested "(Remix (2))" goes with its contents, leaving the two spaces around it.
        Assert.Equal("Song  [live].mp3", Run("Song (Remix (2)) [live].mp3", Strip(ParenthesisType.Round, true)));
        // Without contents only the square brackets go. The unmatched "(" stays.
        Assert.Equal("Song live (x.mp3", Run("Song [live] (x.mp3", Strip(ParenthesisType.Square, false)));
        Assert.Equal("a \"(b)\" .txt", Run("a \"(b)\" (c).txt", Strip(ParenthesisType.Round, true, ignoreQuoted: true)));

        RenameItem item = Items(Path.Combine("in", "song.mp3"))[0];
        // An absolute root plus a subfolder template moves the file to out/mp3. An empty root puts
        // the subfolder beside the original, giving in/sorted. Default options leave the path
        // unchanged.
        Run([item], new PathMoverFilter(new PathMoverOptions(Path.Combine(s_Root, "out"), "<file-extension>")));
        Assert.Equal(Path.Combine(s_Root, "out", "mp3", "song.mp3"), item.Preview.FullPath);
        Run([item], new PathMoverFilter(new PathMoverOptions("", "sorted")));
        Assert.Equal(Path.Combine(s_Root, "in", "sorted", "song.mp3"), item.Preview.FullPath);
        Run([item], new PathMoverFilter());
        Assert.Equal(item.Original.FullPath, item.Preview.FullPath);
    }
}
