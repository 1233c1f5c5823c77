/*
 * Checks the StringFilter base through UpperFilter, a filter that only upper-cases text. The base
 * picks the target text from the item's preview, applies the scope, calls Transform on the scoped
 * part and writes the result back. The tests show this for name, extension, folder and audio field
 * targets, and show that an unsupported target is reported on the item.
 */
using Zenterel.Filters;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Tests.Filters;

public class StringFilterTests
{
    /// <summary>The smallest text filter: upper-cases the scoped part of its target.</summary>
    private sealed record UpperFilter(FilterTarget Target, StringApplyScope Scope) : StringFilter(Target, Scope)
    {
        public override string Type => "Upper";

        protected override string Transform(string text, RenameItem item) => text.ToUpperInvariant();
    }

    [Fact]
    public void Text_targets_edit_name_extension_and_folder_of_the_preview_path()
    {
        using var files = new FilterTestFiles();
        RenameItem item = files.Item(Path.Combine("trip", "photo.jpeg"));

        FilterTestFiles.Run(
            [item],
            new UpperFilter(new FileNameTarget(), new StringApplyScope(1, StringScopeAnchor.Left, 2, StringScopeAnchor.Left)),
            new UpperFilter(new FileExtensionTarget(), StringApplyScope.Whole),
            new UpperFilter(new AncestorFolderTarget(1), StringApplyScope.Whole));

        Assert.Null(item.PreviewError);
        Assert.Equal(Path.Combine(files.Folder, "TRIP", "PHoto.JPEG"), item.Preview.FullPath);
        Assert.EndsWith(Path.Combine("trip", "photo.jpeg"), item.Original.FullPath);
    }

    [Fact]
    public void Audio_target_on_a_text_file_reports_an_error_on_the_item()
    {
        using var files = new FilterTestFiles();
        RenameItem item = files.Item("notes.txt");

        // A text file has no Xiph comment block, so the item gets a preview error status and its
        // preview path stays the original.
        FilterTestFiles.Run([item], new UpperFilter(new XiphFieldTarget("TITLE"), StringApplyScope.Whole));

        Assert.Equal(RenameStatus.PreviewError, item.Status);
        Assert.Equal(item.Original.FullPath, item.Preview.FullPath);
    }
}
