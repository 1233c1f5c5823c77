/*
 * Checks that a committed rename can be reversed, both from the in-memory rename list and from the
 * run log on disk. Each test makes real files in a TempFolder and adds them to a RenameList. It
 * then previews a filter chain, commits, and reads the files back from disk. Both tests follow the
 * order Add, Preview, Commit, then undo; the second test also passes a RenameLog to Commit so the
 * run is recorded.
 */
using Zenterel.Engine.Config;
using Zenterel.Engine.RenameList;
using Zenterel.Models.Rename;

namespace Zenterel.Tests.Engine;

public class RenameUndoAndLogTests
{
    [Fact]
    public void UndoRestoresTheNamesAndTimes()
    {
        using var temp = new TempFolder();
        temp.File("dir/f.txt");
        DateTime written = File.GetLastWriteTime(temp.Path + "/dir/f.txt");
        var list = new RenameList();
        list.Add([temp.Path + "/dir"], TempFolder.AddAll);
        list.Preview(TempFolder.Chain(new UpperNameTestFilter()));
        // Items[1] is the file inside dir, as the last assert shows. Giving its preview a write
        // time makes the commit change the timestamp as well as the name, so the undo has to put
        // both back.
        list.Items[1].Preview.LastWriteTime = new DateTime(2001, 2, 3, 4, 5, 6);
        list.Commit(new RenameCommitOptions());
        Assert.Equal(new DateTime(2001, 2, 3, 4, 5, 6), File.GetLastWriteTime(temp.Path + "/DIR/F.TXT"));

        IReadOnlyList<RenameResultItem> undone = list.UndoLastCommit();

        Assert.All(undone, r => Assert.Equal(RenameStatus.Success, r.Status));
        Assert.True(File.Exists(temp.Path + "/dir/f.txt"));
        Assert.Equal(written, File.GetLastWriteTime(temp.Path + "/dir/f.txt"));
        // After the undo, the item's Original path is the lower-case path again, not the committed
        // upper-case one.
        Assert.Equal(temp.Path + "/dir/f.txt", list.Items[1].Original.FullPath);
    }

    [Fact]
    public void TheLogListsTheRunUndoesItAndErasesIt()
    {
        using var temp = new TempFolder();
        temp.File("a.txt");
        // The retention callback returns (Limited, 1), so only one run is kept. After two commits,
        // List returns only the second run.
        var log = new RenameLog(temp.Path + "/log", () => (RenameLogRetention.Limited, 1));
        var list = new RenameList();
        list.Add([temp.Path + "/a.txt"], TempFolder.AddAll);
        list.Preview(TempFolder.Chain(new UpperNameTestFilter()));
        string first = list.Commit(new RenameCommitOptions(PresetName: "Upper"), log).LogId!;
        // The second commit starts from the already renamed A.TXT, so the suffix filter produces
        // A.TXT_x.
        list.Preview(TempFolder.Chain(new SuffixTestFilter()));
        string second = list.Commit(new RenameCommitOptions(), log).LogId!;

        RenameLogRunInfo run = Assert.Single(log.List());
        Assert.Equal((second, 1), (run.Id, run.Count));
        Assert.NotEqual(first, second);
        Assert.Equal(temp.Path + "/A.TXT_x", log.Read(second).Entries[0].NewPath);
        // Undoing only the second run takes A.TXT_x back to A.TXT. The first rename from a.txt is
        // left in place.
        log.PrepareUndo(second).Execute();
        Assert.True(File.Exists(temp.Path + "/A.TXT"));

        Assert.True(log.Erase(second));
        Assert.Empty(log.List());
    }
}
