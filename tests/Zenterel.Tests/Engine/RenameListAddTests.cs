/*
 * Adds one small folder tree to fresh rename lists under each add mode and checks which entries
 * appear. It then checks that adding the same folder again counts duplicates and missing paths
 * without changing the item count or indexes.
 */
using Zenterel.Engine.RenameList;
using Zenterel.Models.Config;

namespace Zenterel.Tests.Engine;

public class RenameListAddTests
{
    [Fact]
    public void EachAddModeSubfoldersHiddenAndExcludeMasks()
    {
        using var temp = new TempFolder();
        temp.File("a.txt");
        temp.File("b.log");
        temp.File(".hidden");
        temp.File("sub/c.txt");

        // With no paths the temp root itself is added; the results are relative paths, with "."
        // for the root folder.
        string[] Added(RenameListAddOptions options, params string[] paths)
        {
            var list = new RenameList();
            list.Add(paths.Length == 0 ? [temp.Path] : paths, options);
            return [.. list.Items.Select(i => temp.Rel(i.Original.FullPath))];
        }

        Assert.Equal(["a.txt"], Added(new(RenameListAddMode.NoSubdirectories, ExcludeMasks: ["*.log"])));
        // With subfolders on, this mode yields the root folder and sub, and no files.
        Assert.Equal([".", "sub"], Added(new(RenameListAddMode.FilesOnly, IncludeSubfolders: true)));
        Assert.Equal([".", ".hidden", "a.txt", "b.log", "sub", "sub/c.txt"],
            Added(new(RenameListAddMode.FilesAndFolders, IncludeSubfolders: true, IncludeHidden: true)));
        // A mask path adds only the matching files in that folder, while a folder path adds its
        // contents.
        Assert.Equal(["a.txt", "sub/c.txt"], Added(new(RenameListAddMode.NoSubdirectories, true), Path.Combine(temp.Path, "*.txt"), Path.Combine(temp.Path, "sub")));

        var twice = new RenameList();
        twice.Add([temp.Path], new(RenameListAddMode.NoSubdirectories));
        // Re-adding the root finds a.txt and b.log already listed and the extra path missing, so
        // the list still holds two items, indexed 0 and 1.
        RenameListAddResult again = twice.Add([temp.Path, Path.Combine(temp.Path, "nope")], new(RenameListAddMode.NoSubdirectories));
        Assert.Equal(2, again.Duplicates);
        Assert.Single(again.Missing);
        Assert.Equal([0, 1], twice.Items.Select(i => i.Original.InFolderIndex));
        Assert.All(twice.Items, i => Assert.Equal(2, i.Original.RenameListTotalCount));
    }
}
