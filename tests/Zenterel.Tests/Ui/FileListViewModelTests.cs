/*
 * Exercises the File List pane's view model against a real temp folder tree that the constructor
 * builds. The tests cover listing, filtering, sorting and activation, and the file commands.
 * Settings go through the static ConfigStore, which each test loads from a temp config file and
 * resets in Dispose, so the collection below turns off parallel runs. Deleted files go to a trash
 * folder inside the temp tree, and copied paths land in a recording clipboard. The last test
 * drives the Linux shell opener through a PATH holding only a test script.
 */
using Zenterel.App.Ui.Services.FileList;
using Zenterel.App.Ui.Services.Shell;
using Zenterel.App.Ui.ViewModels.FileList;
using Zenterel.Engine.Config;
using Zenterel.Models.Config;
using Zenterel.Tests.Engine;

namespace Zenterel.Tests.Ui;

/// <summary>
/// Tests in this collection run one at a time, because they all load and reset the shared static
/// ConfigStore.
/// </summary>
[CollectionDefinition(nameof(FileListViewModelTests), DisableParallelization = true)]
public sealed class FileListConfigCollection;

/// <summary>The File List pane's jobs on real temp folders; the settings file is a temp file (the static ConfigStore is shared, so no parallel runs).</summary>
[Collection(nameof(FileListViewModelTests))]
public sealed class FileListViewModelTests : IDisposable
{
    private readonly TempFolder _temp = new();
    private readonly RecordingClipboard _clipboard = new();

    public FileListViewModelTests()
    {
        // Pointing ConfigStore at a temp config file keeps option changes made by a test out of
        // the user's settings.
        ConfigStore.Load(Path.Combine(_temp.Path, "config.json"));
        _temp.File("photos/a.jpg");
        _temp.File("photos/b.png");
        // notes.txt holds 5 bytes and big.txt holds 5000, which gives the size sort a known order;
        // .hidden.jpg checks the hidden-file option.
        _temp.File("photos/notes.txt", "three");
        _temp.File("photos/big.txt", new string('x', 5000));
        _temp.File("photos/old/c.jpg");
        _temp.File("photos/.hidden.jpg");
    }

    public void Dispose()
    {
        // ConfigStore is reset before the temp tree is removed, so the next test starts from its
        // own config file.
        ConfigStore.Reset();
        _temp.Dispose();
    }

    private string Photos => Path.Combine(_temp.Path, "photos");

    private async Task<FileListViewModel> OpenAsync(string folder)
    {
        // The trash folder sits inside the temp tree, so deletes stay inside it; a listing only
        // exists after RefreshAsync.
        var vm = new FileListViewModel(folder, new LinuxFileShellOperations(Path.Combine(_temp.Path, "trash")), NullFileShellOpener.Instance, _clipboard);
        await vm.RefreshAsync();
        return vm;
    }

    private static string[] Names(FileListViewModel vm) => [.. vm.Entries.Select(e => e.Name)];

    [Fact]
    public async Task BrowsesIntoAFolderAndUp()
    {
        var vm = await OpenAsync(Photos);
        // Folders come first, then files by name, and the hidden file is left out by default,
        // which leaves five entries.
        Assert.Equal(["old", "a.jpg", "b.png", "big.txt", "notes.txt"], Names(vm));

        await vm.NavigateAsync(Path.Combine(Photos, "old"));
        Assert.Equal(["c.jpg"], Names(vm));
        // Going up from old returns to photos with the same five entries.
        await vm.GoUpAsync();
        Assert.Equal(Photos, vm.CurrentPath);
        Assert.Equal(5, vm.Entries.Count);
    }

    [Fact]
    public async Task FiltersByAMaskAndByAQuickFilter()
    {
        var vm = await OpenAsync(Photos);
        vm.MaskText = "*.txt";
        await vm.ApplyMaskAsync();
        // The mask filters files only, so the old folder is still listed.
        Assert.Equal(["old", "big.txt", "notes.txt"], Names(vm));
        // The applied mask is placed first in the history.
        Assert.Equal("*.txt", vm.MaskHistory[0]);

        var images = vm.QuickFilters.Single(q => q.AutomationId == "ui.quick-filter-images");
        // The images quick filter replaces the *.txt mask rather than narrowing it, since the jpg
        // and png files come back.
        await vm.ApplyQuickFilterAsync(images);
        Assert.True(images.IsPressed);
        Assert.Equal(["old", "a.jpg", "b.png"], Names(vm));
        // Pressing it a second time releases it, and the listing returns to all five entries, not
        // to the earlier *.txt mask.
        await vm.ApplyQuickFilterAsync(images);
        Assert.False(images.IsPressed);
        Assert.Equal(5, vm.Entries.Count);
    }

    [Fact]
    public async Task ExcludeMasksHideMatchingNamesAndHiddenFilesFollowTheOption()
    {
        var vm = await OpenAsync(Photos);
        var dialog = vm.CreateExcludeMasksDialogViewModel();
        dialog.IsEnabled = true;
        // Masks are given one per line: *.png drops b.png and big.* drops big.txt.
        dialog.MasksText = "*.png" + Environment.NewLine + "big.*";
        await vm.ApplyExcludeMasksAsync(dialog);
        Assert.Equal(["old", "a.jpg", "notes.txt"], Names(vm));
        // Applying the dialog also saves the masks into the options.
        Assert.Equal(["*.png", "big.*"], ConfigStore.Options.ExcludeMasks);

        // IncludeHidden is read at refresh, so the hidden file only appears after RefreshAsync.
        ConfigStore.Options.IncludeHidden = true;
        await vm.RefreshAsync();
        Assert.Contains(".hidden.jpg", Names(vm));
    }

    [Fact]
    public async Task SwitchesTheSixViewModes()
    {
        var vm = await OpenAsync(Photos);
        Assert.True(vm.IsReportView);
        foreach (var mode in Enum.GetValues<FileListViewMode>())
        {
            // Each mode must set its own flag and clear the rest.
            vm.SetViewModeCommand.Execute(mode);
            Assert.Equal(mode, vm.ViewMode);
            // The flags must be listed in the enum's declaration order, because the expected array
            // is built from Enum.GetValues and compared position by position.
            bool[] flags = [vm.IsLargeIconsView, vm.IsSmallIconsView, vm.IsReportView, vm.IsListView, vm.IsTilesView, vm.IsThumbnailsView];
            Assert.Equal([.. Enum.GetValues<FileListViewMode>().Select(m => m == mode)], flags);
        }
    }

    [Fact]
    public async Task SortsTheReportColumnsWithFoldersFirst()
    {
        var vm = await OpenAsync(Photos);
        // Sorting ascending by size puts notes.txt (5 bytes) before big.txt (5000 bytes), and the
        // folder stays on top in both directions.
        vm.SortBy("Length");
        Assert.Equal(["old", "a.jpg", "b.png", "notes.txt", "big.txt"], Names(vm));
        // Sorting the same column again flips it to descending.
        vm.SortBy("Length");
        Assert.Equal(["old", "big.txt", "notes.txt", "b.png", "a.jpg"], Names(vm));
        Assert.True(vm.SortDescending);
    }

    [Fact]
    public async Task DoubleClickOpensAFolderOrAddsAsTheOptionSays()
    {
        var vm = await OpenAsync(Photos);
        var added = new List<string>();
        // The delegate records the paths instead of passing them to a rename list.
        vm.AddPathsToRenameList = paths => { added.AddRange(paths); return Task.CompletedTask; };

        ConfigStore.Options.DoubleClickAddsToRenameList = true;
        // With the option on, activating the folder hands its path on and leaves the current
        // folder unchanged.
        await vm.ActivateAsync(vm.Entries.Single(e => e.Name == "old"));
        Assert.Equal([Path.Combine(Photos, "old")], added);
        Assert.Equal(Photos, vm.CurrentPath);

        ConfigStore.Options.DoubleClickAddsToRenameList = false;
        // With the option off, the same activation opens the folder.
        await vm.ActivateAsync(vm.Entries.Single(e => e.Name == "old"));
        Assert.Equal(Path.Combine(Photos, "old"), vm.CurrentPath);
    }

    [Fact]
    public async Task AddSelectedAndAddAllHandThePathsToTheRenameList()
    {
        var vm = await OpenAsync(Photos);
        var added = new List<string>();
        vm.AddPathsToRenameList = paths => { added.AddRange(paths); return Task.CompletedTask; };
        vm.SelectedEntries = [vm.Entries.Single(e => e.Name == "b.png")];
        await vm.AddSelectedCommand.ExecuteAsync(null);
        Assert.Equal([Path.Combine(Photos, "b.png")], added);

        added.Clear();
        await vm.AddAllCommand.ExecuteAsync(null);
        // AddAll hands over every listed entry's full path, in listing order.
        Assert.Equal(vm.Entries.Select(e => e.FullPath), added);
    }

    [Fact]
    public async Task CopyPasteDeleteAndCopyPathActOnTheFiles()
    {
        var vm = await OpenAsync(Photos);
        vm.SelectedEntries = [vm.Entries.Single(e => e.Name == "notes.txt")];
        // Copy keeps the selection for the later paste in another folder.
        vm.CopyCommand.Execute(null);
        await vm.NavigateAsync(Path.Combine(Photos, "old"));
        // Paste copies the file's content and refreshes the listing so that the copy shows.
        await vm.PasteCommand.ExecuteAsync(null);
        Assert.Equal("three", File.ReadAllText(Path.Combine(Photos, "old", "notes.txt")));
        Assert.Contains("notes.txt", Names(vm));

        vm.SelectedEntries = [vm.Entries.Single(e => e.Name == "c.jpg")];
        await vm.CopyPathCommand.ExecuteAsync(null);
        // CopyPath writes the selected entry's full path to the clipboard.
        Assert.Equal(Path.Combine(Photos, "old", "c.jpg"), _clipboard.Text);

        await vm.DeleteCommand.ExecuteAsync(null);
        Assert.False(File.Exists(Path.Combine(Photos, "old", "c.jpg")));
        // Delete moves the file under trash/files rather than erasing it, and the listing drops
        // it.
        Assert.True(File.Exists(Path.Combine(_temp.Path, "trash", "files", "c.jpg")));
        Assert.Equal(["notes.txt"], Names(vm));
        Assert.Null(vm.OperationError);
    }

    [Fact]
    public async Task RefreshShowsAFileCreatedMeanwhile()
    {
        var vm = await OpenAsync(Photos);
        _temp.File("photos/new.txt");
        // The listing does not follow the disk by itself; only a refresh picks up the new file.
        Assert.DoesNotContain("new.txt", Names(vm));
        await vm.RefreshCommand.ExecuteAsync(null);
        Assert.Contains("new.txt", Names(vm));
    }

    [Fact]
    public async Task AFolderThatCannotBeListedShowsTheListingError()
    {
        var vm = await OpenAsync(Photos);
        string gone = Path.Combine(Photos, "old");
        Directory.Delete(gone, recursive: true);
        // Navigating to a deleted folder sets a listing error that names the path, leaves no
        // entries and still allows going up.
        await vm.NavigateAsync(gone);
        Assert.True(vm.HasListingError);
        Assert.Contains(gone, vm.ListingError);
        Assert.Empty(vm.Entries);
        Assert.True(vm.CanGoUp);
    }

    [Fact]
    public void TheShellStandInHandsALinkToXdgOpenAndOnlyCallersThatShowAFailureGetItThrown()
    {
        // PATH is process-wide, so its old value is kept and put back in the finally block.
        string? path = Environment.GetEnvironmentVariable("PATH");
        string bin = Directory.CreateDirectory(Path.Combine(_temp.Path, "bin")).FullName;
        try
        {
            Environment.SetEnvironmentVariable("PATH", bin); // no xdg-open
            // Without reportFailures, the opener returns quietly even though xdg-open cannot be
            // found.
            new LinuxFileShellOpener().OpenWithDefaultApp("https://example.com/");
            Assert.Contains("xdg-open is not available", Assert.Throws<InvalidOperationException>(
                () => new LinuxFileShellOpener(reportFailures: true).OpenWithDefaultApp("https://example.com/")).Message);

            // The script placed as xdg-open records its first argument in a file and exits with
            // code 3, so the test sees both the argument passed and the failure reported.
            string xdgOpen = _temp.File("bin/xdg-open", $"#!/bin/sh\necho \"$1\" > '{_temp.Path}/opened'\nexit 3\n");
            // The script needs the execute bit to run.
            File.SetUnixFileMode(xdgOpen, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            Assert.Contains("exited with code 3", Assert.Throws<InvalidOperationException>(
                () => new LinuxFileShellOpener(reportFailures: true).OpenWithDefaultApp("https://example.com/")).Message);
            // The argument reached the script unchanged.
            Assert.Equal("https://example.com/", File.ReadAllText(Path.Combine(_temp.Path, "opened")).Trim());
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
        }
    }

    /// <summary>
    /// Keeps the last text that was set, so tests can read what a command copied.
    /// </summary>
    private sealed class RecordingClipboard : ITextClipboard
    {
        public string? Text { get; private set; }

        public Task SetTextAsync(string text)
        {
            Text = text;
            return Task.CompletedTask;
        }
    }
}
