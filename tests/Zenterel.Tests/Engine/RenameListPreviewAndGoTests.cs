using Zenterel.Engine.RenameList;
using Zenterel.Models.Config;
using Zenterel.Models.Rename;

namespace Zenterel.Tests.Engine;

public class RenameListPreviewAndGoTests
{
    [Fact]
    public void PreviewAChainKeepsErrorsAndRebasesChildren()
    {
        using var temp = new TempFolder();
        temp.File("dir/f.txt");
        temp.File("dir/bad.txt");
        temp.File("DONE.TXT");
        var list = new RenameList();
        list.Add([temp.Path + "/dir", temp.Path + "/DONE.TXT"], TempFolder.AddAll);

        list.Preview(TempFolder.Chain(new UpperNameTestFilter()));

        Assert.Equal(
            ["DIR Ready", "DIR/F.TXT Ready", "DIR/bad.txt PreviewError", "DONE.TXT NoChange"],
            list.Items.Select(i => $"{temp.Rel(i.Preview.FullPath)} {i.Status}").Order(StringComparer.Ordinal));
        Assert.Contains("bad name", list.Items.Single(i => i.Status == RenameStatus.PreviewError).PreviewError.DisplayMessage);
    }

    [Fact]
    public void GoRenamesFilesAndAFolderWithItsChildren()
    {
        using var temp = new TempFolder();
        temp.File("dir/f.txt");
        temp.File("dir/deep/g.txt");
        var list = new RenameList();
        list.Add([temp.Path + "/dir"], TempFolder.AddAll);
        list.Preview(TempFolder.Chain(new UpperNameTestFilter()));

        RenameCommitResult result = list.Commit(new RenameCommitOptions(PresetName: "Upper"));

        Assert.Equal(4, result.Successes);
        Assert.True(File.Exists(Path.Combine(temp.Path, "DIR", "DEEP", "G.TXT")));
        Assert.True(File.Exists(Path.Combine(temp.Path, "DIR", "F.TXT")));
        Assert.False(Directory.Exists(Path.Combine(temp.Path, "dir")));
        Assert.All(list.Items, i => Assert.True(Path.Exists(i.Original.FullPath)));
        Assert.All(list.Items, i => Assert.Equal(RenameStatus.Success, i.Status));

        string json = Path.Combine(temp.Path, "out", "results.json");
        RenameResultJsonWriter.WriteFile(json, "Upper", false, result.Results);
        Assert.Contains("\"successes\": 4", File.ReadAllText(json));
        Assert.Contains("\"status\": \"Success\"", File.ReadAllText(json));
    }

    [Fact]
    public void ConflictsAndErrorsAreReportedAndNothingIsHalfRenamed()
    {
        using var temp = new TempFolder();
        string a = temp.File("a.txt"), b = temp.File("b.txt"), c = temp.File("c.txt"), d = temp.File("d.txt");
        temp.File("taken/e.txt");
        temp.File("taken/E.TXT");
        var list = new RenameList();
        list.Add([a, b, temp.Path + "/taken/e.txt"], new(RenameListAddMode.NoSubdirectories));
        list.Preview(TempFolder.Chain(new SuffixTestFilter { FixedName = "same.txt" }));
        Assert.Equal(2, list.Conflicts.Count);
        var upper = new RenameList();
        upper.Add([temp.Path + "/taken/e.txt", c, d], new(RenameListAddMode.NoSubdirectories));
        upper.Preview(TempFolder.Chain(new UpperNameTestFilter()));
        Assert.Equal("\"E.TXT\" already exists", Assert.Single(upper.Conflicts).Message);

        File.Delete(c);
        RenameCommitResult stopped = upper.Commit(new RenameCommitOptions());

        Assert.Equal(
            [RenameStatus.NoChangeError, RenameStatus.Error, RenameStatus.NoChangeError],
            stopped.Results.Select(r => r.Status));
        Assert.True(File.Exists(d));
        Assert.Equal(RenameStatus.CommitError, upper.Items[1].Status);
        Assert.Equal(["E.TXT", "a.txt", "b.txt", "d.txt", "e.txt"],
            Directory.EnumerateFiles(temp.Path, "*", SearchOption.AllDirectories).Select(Path.GetFileName).Order(StringComparer.Ordinal));

        upper.Preview(TempFolder.Chain(new UpperNameTestFilter()));
        Assert.Equal(1, upper.Commit(new RenameCommitOptions(ContinueOnError: true)).Successes);
        Assert.True(File.Exists(Path.Combine(temp.Path, "D.TXT")));
    }
}
