/*
 * Checks the guards that run before an item's image tags are read. A failed read is kept on the
 * item and rethrown rather than tried again. A folder is rejected before any read is attempted.
 */
using Zenterel.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Tests.Filters;

public class MetadataEnsureTests
{
    [Fact]
    public void A_failed_tag_read_is_remembered_and_not_repeated()
    {
        using var files = new FilterTestFiles();
        RenameItem broken = files.Item("broken.jpg", [0xFF, 0xD8, 0x00, 0x01, 0x02]);

        Exception first = Record.Exception(broken.EnsureImageTagsLoaded);
        // The broken file is replaced by a valid JPEG between the two calls. The second call still
        // throws the very same exception object, so the failure is cached on the item and the file
        // is not read again.
        File.Copy(files.Jpeg("good.jpg").Original.FullPath, broken.Original.FullPath, overwrite: true);
        Exception second = Record.Exception(broken.EnsureImageTagsLoaded);

        Assert.NotNull(first);
        Assert.Same(first, second);
    }

    [Fact]
    public void A_folder_is_refused_before_any_read()
    {
        using var files = new FilterTestFiles();
        string folder = Directory.CreateDirectory(Path.Combine(files.Folder, "album.jpg")).FullName;
        // The Directory attribute on the FileMeta is what marks the item as a folder, even though
        // its name ends in .jpg.
        var item = new RenameItem(new FileMeta(folder) { Attributes = FileAttributes.Directory });

        var error = Assert.Throws<InvalidOperationException>(item.EnsureImageTagsSupported);
        Assert.Contains("directory", error.Message);
    }
}
