/*
 * Tests the Rename List view model on real files inside a temp folder that is unique to each test
 * instance and deleted on Dispose. Test files sit under the folder's "data" subfolder and the
 * rename log under "log". _Chain wraps a MapNameFilter in a one-step chain, so a plain string
 * function drives each preview. The tests follow a row from adding, through ApplyChain previews
 * and column or cell edits, to GoAsync committing on disk. Later tests read the commit's log back
 * for undo, or read a file's tags again after a write.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Zenterel.App.Ui.ViewModels.About;
using Zenterel.App.Ui.ViewModels.RenameList;
using Zenterel.App.Ui.Views.RenameList;
using Zenterel.Engine.Config;
using Zenterel.Engine.License;
using Zenterel.Engine.RenameList;
using Zenterel.Filters;
using Zenterel.Filters.Audio;
using Zenterel.Filters.Formatting;
using Zenterel.Metadata.Audio;
using Zenterel.Metadata.Audio.Tags;
using Zenterel.Metadata.GeoNames;
using Zenterel.Models.Config;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;
using Zenterel.Models.RenameList;
using Zenterel.Models.RenameList.Fields.JpegComment;
using Zenterel.Models.RenameList.Fields.RiffInfo;
using Zenterel.Models.Tags.Audio;
using Zenterel.Tests.Metadata;

namespace Zenterel.Tests.Ui;

/// <summary>The Rename List pane's jobs through its view model, on real files in a temp folder.</summary>
[Collection(EngineStaticState.Name)]
public sealed class RenameListViewModelTests : IDisposable
{
    /// <summary>Sets the file name (without extension) through a function of the old one.</summary>
    private sealed record MapNameFilter(Func<string, string> Map) : StringFilter(new FileNameTarget(), StringApplyScope.Whole)
    {
        /// <summary>
        /// The type name this test filter reports.
        /// </summary>
        public override string Type => "MapName";

        /// <summary>
        /// Map receives the name without extension and the extension is kept, so "one" mapped with
        /// name + "-x" gives "one-x.txt".
        /// </summary>
        protected override string Transform(string text, RenameItem item) => Map(text);
    }

    /// <summary>A 1x1 grey JPEG (as in FilterTestFiles), so the JPEG comment column can be read and written.</summary>
    private static readonly byte[] s_TinyJpeg =
    [
        0xFF, 0xD8,
        0xFF, 0xDB, 0x00, 0x43, 0x00, .. Enumerable.Repeat((byte)1, 64),
        0xFF, 0xC0, 0x00, 0x0B, 0x08, 0x00, 0x01, 0x00, 0x01, 0x01, 0x01, 0x11, 0x00,
        0xFF, 0xC4, 0x00, 0x14, 0x00, 0x01, .. new byte[15], 0x00,
        0xFF, 0xC4, 0x00, 0x14, 0x10, 0x01, .. new byte[15], 0x00,
        0xFF, 0xDA, 0x00, 0x08, 0x01, 0x01, 0x00, 0x00, 0x3F, 0x00,
        0x3F,
        0xFF, 0xD9,
    ];

    /// <summary>
    /// CreateTempSubdirectory gives every test instance its own folder, so files and logs from
    /// different tests never mix.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("zenterel-ui-rename-list-").FullName;
    private readonly RenameListViewModel _viewModel;

    public RenameListViewModelTests()
    {
        // The GeoNames client has no user name. Files are added without subdirectories by default,
        // and the log lives inside the temp folder so Dispose removes it.
        _viewModel = new RenameListViewModel(new GeoNamesClient("http://127.0.0.1:9/", userName: null))
        {
            AddOptionsProvider = () => new RenameListAddOptions(RenameListAddMode.NoSubdirectories),
            Log = new RenameLog(Path.Combine(_folder, "log"), () => (RenameLogRetention.Unlimited, 10)),
        };
    }

    /// <summary>
    /// The recursive delete removes both the data files and the rename log.
    /// </summary>
    public void Dispose() => Directory.Delete(_folder, recursive: true);

    private string _File(string relativePath, byte[]? content = null)
    {
        // Every test file goes under "data", apart from the log folder; tests that check the disk
        // look there.
        string path = Path.Combine(_folder, "data", relativePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        // Files without given content hold the bytes of "text".
        File.WriteAllBytes(path, content ?? "text"u8.ToArray());
        return path;
    }

    /// <summary>
    /// A chain of one enabled step, so each ApplyChain call swaps the whole preview.
    /// </summary>
    private static FilterChain _Chain(Func<string, string> map) => new([new FilterChainStep(true, new MapNameFilter(map))]);

    [Fact]
    public async Task Adding_a_file_and_a_folder_shows_one_row_per_file()
    {
        string single = _File("single.txt");
        _File(Path.Combine("folder", "a.txt"));
        _File(Path.Combine("folder", "b.txt"));

        // In NoSubdirectories mode a folder is expanded into its files, so the single file and the
        // folder give three rows.
        await _viewModel.AddPathsAsync([single, Path.Combine(_folder, "data", "folder")]);

        Assert.Equal(["single.txt", "a.txt", "b.txt"], _viewModel.Items.Select(r => r.OriginalName));
        Assert.Equal(3, _viewModel.ItemCount);
    }

    [Fact]
    public async Task The_preview_follows_the_chain()
    {
        await _viewModel.AddPathsAsync([_File("one.txt")]);

        _viewModel.ApplyChain(_Chain(name => name + "-x"));
        Assert.Equal("one-x.txt", _viewModel.Items[0].NewName);
        Assert.Equal(RenameListRowState.Changed, _viewModel.Items[0].State);

        // The new chain replaces the old one instead of adding to it, so "one" becomes "ONE.txt"
        // and not "ONE-x.txt"; with one row, ChangeCount is 1.
        _viewModel.ApplyChain(_Chain(name => name.ToUpperInvariant()));
        Assert.Equal("ONE.txt", _viewModel.Items[0].NewName);
        Assert.Equal(1, _viewModel.ChangeCount);
    }

    [Fact]
    public async Task Sorting_by_two_columns_orders_by_the_first_then_the_second()
    {
        await _viewModel.AddPathsAsync([_File(Path.Combine("b", "1.txt")), _File(Path.Combine("a", "2.txt")), _File(Path.Combine("a", "1.txt"))]);

        // The folder becomes the first sort key, ascending. The first name click adds the name as
        // the second key, and the second click on the same column reverses it.
        _viewModel.SortByColumn(RenameListViewModel.FolderKey, addToSort: false);
        _viewModel.SortByColumn(RenameListViewModel.OriginalNameKey, addToSort: true);
        _viewModel.SortByColumn(RenameListViewModel.OriginalNameKey, addToSort: true);

        // The result is a/2.txt before a/1.txt, because names are descending within the folder
        // "a"; the sort states give priorities 1 and 2, with only the name key flagged.
        Assert.Equal([Path.Combine("a", "2.txt"), Path.Combine("a", "1.txt"), Path.Combine("b", "1.txt")],
            _viewModel.Items.Select(r => Path.Combine(Path.GetFileName(r.Folder), r.OriginalName)));
        Assert.Equal(new RenameListColumnSortState(1, false), _viewModel.SortStates[RenameListViewModel.FolderKey]);
        Assert.Equal(new RenameListColumnSortState(2, true), _viewModel.SortStates[RenameListViewModel.OriginalNameKey]);
    }

    [Fact]
    public void The_column_chooser_adds_moves_and_removes_columns()
    {
        RenameListColumnChooserViewModel chooser = _viewModel.CreateColumnChooser();
        RenameListField comment = RenameListFieldCatalog.All.Single(f => f.GroupId == JpegCommentRenameListFields.Group);
        // Selects the JPEG comment leaf among all the chooser's group leaves, so GroupFields lists
        // the comment field.
        chooser.SelectedGroup = chooser.Groups.SelectMany(g => g.EnumerateLeaves()).Single(g => g.GroupId == JpegCommentRenameListFields.Group);

        Assert.Contains(comment, chooser.GroupFields);
        // The original and preview columns are separate, so both can be added; adding the preview
        // again returns false.
        Assert.True(chooser.Add(comment, preview: false));
        Assert.True(chooser.Add(comment, preview: true));
        Assert.False(chooser.Add(comment, preview: true));
        // Move(-1) moves the last added column, the preview, up one place, so the preview comes
        // before the original.
        Assert.True(chooser.Move(-1));
        _viewModel.ApplyColumns(chooser.Result);

        Assert.Equal([comment.PreviewKey, comment.OriginalKey], _viewModel.VisibleColumns.Select(c => c.Key));
    }

    [Fact]
    public async Task An_edited_tag_cell_is_kept_through_previews_and_written_by_GO()
    {
        await _viewModel.AddPathsAsync([_File("photo.jpg", s_TinyJpeg)]);
        RenameListField comment = RenameListFieldCatalog.All.Single(f => f.GroupId == JpegCommentRenameListFields.Group);
        RenameListRowViewModel row = _viewModel.Items[0];
        string previewId = RenameListRowViewModel.ColumnId(comment.PreviewKey);

        // Writing a preview cell through the row indexer edits the tag value that GO will write.
        row[previewId] = "hello";
        // Even an empty chain keeps the edited cell, and the row counts as Changed only because of
        // that edit.
        _viewModel.ApplyChain(FilterChain.Empty);
        Assert.Equal("hello", row[previewId]);
        Assert.Equal(RenameListRowState.Changed, row.State);

        await _viewModel.GoAsync();
        // Clearing and adding the file again makes its original column come from the file on disk,
        // which proves GO wrote the comment.
        _viewModel.Clear();
        await _viewModel.AddPathsAsync([Path.Combine(_folder, "data", "photo.jpg")]);
        Assert.Equal("hello", _viewModel.Items[0][RenameListRowViewModel.ColumnId(comment.OriginalKey)]);
    }

    [Fact]
    public async Task GO_renames_on_disk_and_marks_the_rows_renamed()
    {
        await _viewModel.AddPathsAsync([_File("a.txt"), _File("b.txt")]);
        _viewModel.ApplyChain(_Chain(name => "new-" + name));

        // Each row has a new name, so GO renames both files and logs the commit; the LogId checked
        // below is that log entry.
        await _viewModel.GoAsync();

        Assert.True(File.Exists(Path.Combine(_folder, "data", "new-a.txt")));
        Assert.True(File.Exists(Path.Combine(_folder, "data", "new-b.txt")));
        Assert.All(_viewModel.Items, r => Assert.Equal(RenameListRowState.Success, r.State));
        Assert.Equal(2, _viewModel.LastCommitResult!.Successes);
        Assert.NotNull(_viewModel.LastCommitResult.LogId);
    }

    [Fact]
    public async Task Twenty_one_files_on_Free_show_the_cap_dialog_and_rename_nothing()
    {
        await _viewModel.AddPathsAsync([.. Enumerable.Range(1, 21).Select(i => _File($"f{i}.txt"))]);
        _viewModel.ApplyChain(_Chain(name => name + "-x"));
        int capShown = 0;
        // The cap dialog hook is replaced by a counter that dismisses, so the test sees whether
        // the dialog came up without any UI.
        _viewModel.ShowFreeGoCapAsync = () =>
        {
            capShown++;
            return Task.FromResult(FreeGoCapChoice.Dismiss);
        };

        await _viewModel.GoAsync();

        Assert.Equal(1, capShown);
        // After Dismiss nothing is renamed, no file has the "-x" suffix and there is no commit
        // result.
        Assert.Empty(Directory.GetFiles(Path.Combine(_folder, "data"), "*-x.txt"));
        Assert.Null(_viewModel.LastCommitResult);
    }

    [Fact]
    public async Task A_conflict_row_is_marked_and_the_other_rows_are_renamed()
    {
        await _viewModel.AddPathsAsync([_File("a.txt"), _File("b.txt"), _File("c.txt")]);
        // The name "a" maps to "c", which c.txt already holds because "c" maps to itself, so row 0
        // is a Conflict; "b" becomes "bb" without a clash.
        _viewModel.ApplyChain(_Chain(name => name switch { "a" => "c", "b" => "bb", _ => name }));

        Assert.Equal(RenameListRowState.Conflict, _viewModel.Items[0].State);
        await _viewModel.GoAsync();

        // GO leaves the conflicting a.txt in place and still renames b.txt to bb.txt.
        Assert.True(File.Exists(Path.Combine(_folder, "data", "a.txt")));
        Assert.True(File.Exists(Path.Combine(_folder, "data", "bb.txt")));
        Assert.Equal(RenameListRowState.Success, _viewModel.Items[1].State);
    }

    [Fact]
    public async Task Undo_puts_the_names_back()
    {
        string original = _File("a.txt");
        await _viewModel.AddPathsAsync([original]);
        _viewModel.ApplyChain(_Chain(name => "renamed"));
        await _viewModel.GoAsync();
        Assert.False(File.Exists(original));

        // Undo renames the file back on disk and the row takes its old name again, while the
        // chain, which is still applied, keeps the preview at "renamed.txt".
        _viewModel.UndoLastCommit();

        Assert.True(File.Exists(original));
        Assert.Equal("a.txt", _viewModel.Items[0].OriginalName);
        Assert.Equal("renamed.txt", _viewModel.Items[0].NewName);
    }

    [Fact]
    public async Task An_undo_session_from_the_log_previews_the_old_names_and_GO_puts_a_folder_and_its_file_back()
    {
        string file = _File(Path.Combine("dir", "a.txt"));
        // FilesAndFolders mode adds the folder as a row next to its file, so the chain renames
        // both: dir becomes dir2 and a.txt becomes a2.txt.
        _viewModel.AddOptionsProvider = () => new RenameListAddOptions(RenameListAddMode.FilesAndFolders);
        await _viewModel.AddPathsAsync([Path.GetDirectoryName(file)!]);
        _viewModel.ApplyChain(_Chain(name => name + "2"));
        await _viewModel.GoAsync();
        Assert.True(File.Exists(Path.Combine(_folder, "data", "dir2", "a2.txt")));

        // The chain is emptied first, so the rows shown next come only from the undo session.
        _viewModel.ApplyChain(FilterChain.Empty);
        // PrepareUndo reads the logged commit, and the session shows the current names as
        // originals and the old names as previews, two changes in all.
        _viewModel.LoadUndoSession(_viewModel.Log.PrepareUndo(_viewModel.LastCommitResult!.LogId!));
        Assert.Equal(["dir2", "a2.txt"], _viewModel.Items.Select(r => r.OriginalName));
        Assert.Equal(["dir", "a.txt"], _viewModel.Items.Select(r => r.NewName));
        Assert.Equal(2, _viewModel.ChangeCount);

        await _viewModel.GoAsync();
        Assert.True(File.Exists(file));
        // The undo GO is a commit of its own, so the log holds two entries.
        Assert.Equal(2, _viewModel.Log.List().Count);
    }

    /// <summary>
    /// The RIFF INFO field with property key INAM; the title written by _Wav.
    /// </summary>
    private static RenameListField _RiffTitle => RenameListFieldCatalog.All.Single(f => f is { GroupId: RiffInfoRenameListFields.Group, PropertyKey: "INAM" });

    /// <summary>A WAV whose RIFF INFO title is <paramref name="title"/>.</summary>
    private string _Wav(string name, string title)
    {
        string path = _File(name, SampleFiles.Wav());
        // The overlay read from the file is cloned, so the original can be compared with the
        // edited copy.
        AudioTagOverlay before = TagLibFileAccess.Read(path).Overlay, tagged = before.Clone();
        tagged.SetField(AudioTagBlockKind.RiffInfo, "INAM", title);
        // Apply gets the file's tags before and after the edit and writes the title into the WAV.
        AudioTagPersistence.Apply(path, before, tagged);
        return path;
    }

    [AvaloniaFact]
    public async Task Every_catalog_field_makes_a_column_and_the_RIFF_INFO_title_shows_in_its_cell()
    {
        await _viewModel.AddPathsAsync([_Wav("song.wav", "Wav Title")]);
        // The view is hosted in a shown window, so the DataGrid builds its columns and cells.
        var window = new Window { Width = 1600, Height = 400, Content = new RenameListView { DataContext = _viewModel } };
        window.Show();

        // The RIFF title original column comes first and the Where clause drops it from the rest,
        // so every catalog key appears once.
        _viewModel.ApplyColumns([new(_RiffTitle.OriginalKey), .. RenameListFieldCatalog.All.SelectMany(f => new[] { f.OriginalKey, f.PreviewKey })
            .Where(k => k != _RiffTitle.OriginalKey).Select(k => new RenameListVisibleColumn(k))]);
        Dispatcher.UIThread.RunJobs();

        // Besides four more columns, the grid has two columns for each catalog field: one original
        // and one preview.
        Assert.Equal(4 + 2 * RenameListFieldCatalog.All.Count, window.GetVisualDescendants().OfType<DataGrid>().Single().Columns.Count);
        Assert.Contains(window.GetVisualDescendants().OfType<TextBlock>(), t => t.Text == "Wav Title");
        window.Close();
    }

    [Fact]
    public async Task A_read_only_EXIF_column_loads_the_EXIF_it_reads()
    {
        // A JPEG whose EXIF holds a maker note, with make "Canon".
        await _viewModel.AddPathsAsync([_File("canon.jpg", ImageTagPersistenceTests.JpegWithMakerNote("Canon", "Canon EOS 20D", _ => []))]);
        RenameListField make = RenameListFieldCatalog.All.Single(f => f.DisplayName == "Camera Make");

        // The read-only Camera Make column shows the EXIF value read from the file when the file
        // was added.
        Assert.Equal("Canon", _viewModel.Items[0][RenameListRowViewModel.ColumnId(make.OriginalKey)]);
    }

    [Fact]
    public async Task After_a_GO_that_writes_a_tag_the_tag_column_and_the_Tag_Remover_read_the_file_again()
    {
        await _viewModel.AddPathsAsync([_Wav("song.wav", "Old")]);
        RenameListRowViewModel row = _viewModel.Items[0];
        row[RenameListRowViewModel.ColumnId(_RiffTitle.PreviewKey)] = "New";
        await _viewModel.GoAsync();

        // After GO the original column shows the written "New", so the tag was read from the file
        // again.
        Assert.Equal("New", row[RenameListRowViewModel.ColumnId(_RiffTitle.OriginalKey)]);
        // The Tag Remover then finds the RIFF INFO block written by GO and marks the one row as
        // changed.
        _viewModel.ApplyChain(new([new FilterChainStep(true, new TagRemoverFilter(new TagRemoverOptions(false, [AudioTagBlockKind.RiffInfo])))]));
        Assert.Equal(1, _viewModel.ChangeCount);
    }

    [Fact]
    public async Task Image_size_tokens_on_a_PNG_without_EXIF_give_its_size()
    {
        await _viewModel.AddPathsAsync([_File("plain.png", SampleFiles.Png())]);

        // The formatter replaces the whole file name with the image-width and image-height tokens.
        _viewModel.ApplyChain(new([new FilterChainStep(true,
            new FormatterFilter(new FileNameTarget(), new FormatterOptions("<image-width>x<image-height>"), StringApplyScope.Whole))]));

        // The PNG has no EXIF, so its size comes from the image itself: 1 by 1 gives "1x1.png".
        Assert.Equal("1x1.png", _viewModel.Items[0].NewName);
    }
}
