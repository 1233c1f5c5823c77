/*
 * Checks the format-string compiler, which turns a template of angle-bracket tokens into a
 * function from a RenameItem to text. Tokens can nest, so one token's output can be another
 * token's argument. The tests also cover how each validation mode treats text that does not parse,
 * and tokens that read file contents.
 */
using Zenterel.Filters.Formatting.FormatString;
using Zenterel.Models.Rename;

namespace Zenterel.Tests.Filters;

public class FormatStringTests
{
    /// <summary>
    /// A total count of 12 is what makes padding=auto produce two digits.
    /// </summary>
    private static RenameItem Item(string path, int index) =>
        new(new FileMeta(path) { RenameListIndex = index, RenameListTotalCount = 12 });

    [Fact]
    public void NestedTokensExpandPerItem()
    {
        var formatter = FormatStringCompiler.Compile(
            "<if:cond=<equals:a=<file-extension>,b=jpg>,then=photo,else=<file-extension>>_<file-name>_<counter:initial=1,step=1,padding=auto>");

        // The extension comparison ignores case here ("JPG" equals "jpg"). List index 0 with
        // initial=1 gives counter 1, padded to "01".
        Assert.Equal("photo_beach_01", formatter(Item(Path.Combine(Path.GetTempPath(), "beach.JPG"), 0)));
        Assert.Equal("txt_notes_02", formatter(Item(Path.Combine(Path.GetTempPath(), "notes.txt"), 1)));
    }

    [Fact]
    public void FormatStringThatDoesNotParseIsReportedByValidationMode()
    {
        const string broken = "<file-name:";

        Assert.Contains("not closed", FormatStringCompiler.Validate(broken, FormatStringValidationMode.Strict));
        Assert.Null(FormatStringCompiler.Validate(broken, FormatStringValidationMode.None));
        Assert.Null(FormatStringCompiler.Validate("12:30 <draft", FormatStringValidationMode.Lenient));
        Assert.NotNull(FormatStringCompiler.Validate("<file-name", FormatStringValidationMode.Lenient));
        Assert.NotNull(FormatStringCompiler.Validate("<file-nmae>", FormatStringValidationMode.Always));
        // CompileOrLiteral falls back to returning the template text unchanged, while Compile
        // throws.
        Assert.Equal(broken, FormatStringCompiler.CompileOrLiteral(broken)(Item("/tmp/a.txt", 0)));
        Assert.Throws<FormatStringException>(() => FormatStringCompiler.Compile(broken));
    }

    [Fact]
    public void MetadataTokensReadThroughTheItemLoaders()
    {
        string path = Path.Combine(Path.GetTempPath(), $"fmt-{Guid.NewGuid():N}.txt");
        File.WriteAllText(path, "abc");
        try
        {
            var item = new RenameItem(new FileMeta(path) { Length = 3 });
            var formatter = FormatStringCompiler.Compile("<checksum:md5,8,upper>_<file-size:unit=bytes>");

            // The MD5 of "abc" is cut to 8 upper-case hex digits. The size comes from the Length
            // of 3 set on the FileMeta.
            Assert.Equal("90015098_3", formatter(item));
        }
        finally
        {
            File.Delete(path);
        }
    }
}
