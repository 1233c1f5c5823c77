/*
 * Checks the time, attribute, audio tag, ID3v2 and Office document filters, first in the preview
 * and then through a full commit. Audio tests use a sample WAV whose RIFF INFO block is written to
 * disk by _Wav, so setters write into that block. Each Run recomputes the Preview from Original,
 * so a second run does not stack on the first. The final test builds a RenameList and commits, to
 * check that attribute and tag changes reach the disk even when no name changes.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Zenterel.Filters.Attributes;
using Zenterel.Filters.Audio;
using Zenterel.Engine.RenameList;
using Zenterel.Filters.Document;
using Zenterel.Metadata.Documents;
using Zenterel.Metadata.Audio;
using Zenterel.Metadata.Audio.Tags;
using Zenterel.Models.Media;
using Zenterel.Models.Rename;
using Zenterel.Models.Tags.Audio;
using Zenterel.Tests.Engine;
using Zenterel.Tests.Metadata;

namespace Zenterel.Tests.Filters;

public class OtherFiltersTests
{
    /// <summary>A WAV whose RIFF INFO block holds <paramref name="fields"/> (key, value).</summary>
    private static RenameItem _Wav(FilterTestFiles files, string name, params (string Key, string Value)[] fields)
    {
        RenameItem item = files.Item(name, SampleFiles.Wav());
        AudioTagOverlay before = TagLibFileAccess.Read(item.Original.FullPath).Overlay;
        AudioTagOverlay tagged = before.Clone();
        foreach ((string key, string value) in fields)
        {
            tagged.SetField(AudioTagBlockKind.RiffInfo, key, value);
        }

        AudioTagPersistence.Apply(item.Original.FullPath, before, tagged);
        return item;
    }

    [Fact]
    public void Time_shifter_moves_the_timestamp_by_calendar_months()
    {
        using var files = new FilterTestFiles();
        RenameItem item = files.Item("a.txt");
        item.Original.CreationTime = new DateTime(2024, 1, 31, 10, 0, 0);

        FilterTestFiles.Run([item], new TimeShifterFilter(new TimeShifterOptions(TimestampField.Creation, 1, TimeShiftUnit.Month)));
        // 2024-01-31 plus one month clamps to the last day of February, which in this leap year is
        // the 29th.
        Assert.Equal(new DateTime(2024, 2, 29, 10, 0, 0), item.Preview.CreationTime);

        // This second run starts again from the Original, 2024-01-31 10:00, not from the shifted
        // preview, so -90 minutes gives 08:30.
        FilterTestFiles.Run([item], new TimeShifterFilter(new TimeShifterOptions(TimestampField.Creation, -90, TimeShiftUnit.Minute)));
        Assert.Equal(new DateTime(2024, 1, 31, 8, 30, 0), item.Preview.CreationTime);
    }

    [Fact]
    public void Attributes_setter_sets_clears_and_keeps_bits()
    {
        using var files = new FilterTestFiles();
        RenameItem item = files.Item("a.txt");
        item.Original.Attributes = FileAttributes.Hidden | FileAttributes.Archive;

        FilterTestFiles.Run([item], new AttributesSetterFilter(new AttributesSetterOptions(
            AttributeTriState.Set, AttributeTriState.Clear, AttributeTriState.Keep, AttributeTriState.Keep)));
        // Starting from Hidden|Archive, Set on the first option adds ReadOnly, Clear on the second
        // removes Hidden, and Archive is kept.
        Assert.Equal(FileAttributes.ReadOnly | FileAttributes.Archive, item.Preview.Attributes);

        FilterTestFiles.Run([item], new AttributesSetterFilter(new AttributesSetterOptions(
            AttributeTriState.Clear, AttributeTriState.Clear, AttributeTriState.Clear, AttributeTriState.Clear)));
        // Clearing all four options on Hidden|Archive leaves no bits set, which shows as Normal.
        Assert.Equal(FileAttributes.Normal, item.Preview.Attributes);
    }

    [Fact]
    public void Tag_remover_removes_all_tags_or_the_chosen_blocks()
    {
        using var files = new FilterTestFiles();
        RenameItem all = _Wav(files, "all.wav", ("INAM", "Take"));
        RenameItem chosen = _Wav(files, "chosen.wav", ("INAM", "Take"));

        // With default options the remover marks the item to strip every embedded tag on commit
        // and empties the preview's blocks. With chosen blocks it drops only those and does not
        // set the strip flag.
        FilterTestFiles.Run([all], new TagRemoverFilter());
        FilterTestFiles.Run([chosen], new TagRemoverFilter(new TagRemoverOptions(false, [AudioTagBlockKind.RiffInfo])));

        Assert.True(all.StripAllEmbeddedTagsOnCommit);
        Assert.Empty(all.Preview.AudioTagOverlay.PresentBlockKinds);
        // The Original overlay still holds the title, because removal happens only in the Preview.
        Assert.Equal("Take", all.Original.AudioTagOverlay.GetField(AudioTagBlockKind.RiffInfo, "INAM"));
        Assert.False(chosen.StripAllEmbeddedTagsOnCommit);
        Assert.False(chosen.Preview.AudioTagOverlay.HasBlock(AudioTagBlockKind.RiffInfo));
    }

    [Fact]
    public void Audio_tag_setter_writes_templates_only_if_empty_into_the_files_block()
    {
        using var files = new FilterTestFiles();
        RenameItem item = _Wav(files, "morning.wav", ("INAM", "Old title"));

        FilterTestFiles.Run([item], new AudioTagSetterFilter(new AudioTagSetterOptions(
            Artist: new("Ann <file-name>"), AlbumArtist: null, Title: new("New", OnlyIfEmpty: true), Album: new("Album", true),
            Genre: null, Comment: null, Publisher: null, Copyright: null, Composer: null, Conductor: null, Language: null,
            Year: null, Bpm: null, TrackNumber: null, DiscNumber: null, TrackText: null, DiscText: null,
            AutoIncrementTrackNumber: false)));

        AudioTagOverlay overlay = item.Preview.AudioTagOverlay;
        Assert.Null(item.PreviewError);
        Assert.Equal("Old title", overlay.GetField(AudioTagBlockKind.RiffInfo, "INAM"));
        Assert.Equal("Ann morning", overlay.GetField(AudioTagBlockKind.RiffInfo, "IART"));
        Assert.Equal("Album", overlay.GetField(AudioTagBlockKind.RiffInfo, "IPRD"));
    }

    [Fact]
    public void Audio_tag_setter_auto_increments_the_track_by_list_index_up_to_255()
    {
        using var files = new FilterTestFiles();
        RenameItem first = _Wav(files, "a.wav");
        RenameItem late = _Wav(files, "b.wav");
        first.Original.RenameListIndex = 0;
        late.Original.RenameListIndex = 300;

        // The track number 5 is offset by the list index, so index 0 gives 5. Index 300 would give
        // 305, which is capped at 255.
        FilterTestFiles.Run([first, late], new AudioTagSetterFilter(new AudioTagSetterOptions(
            null, null, null, null, null, null, null, null, null, null, null, null, null,
            TrackNumber: new("5"), DiscNumber: null, TrackText: null, DiscText: null, AutoIncrementTrackNumber: true)));

        Assert.Equal("5", first.Preview.AudioTagOverlay.GetField(AudioTagBlockKind.RiffInfo, "ITRK"));
        Assert.Equal("255", late.Preview.AudioTagOverlay.GetField(AudioTagBlockKind.RiffInfo, "ITRK"));
    }

    [Fact]
    public void Id3v2_field_setter_writes_one_comment_frame_by_language_and_description()
    {
        using var files = new FilterTestFiles();
        RenameItem item = _Wav(files, "take.wav");

        FilterTestFiles.Run([item], new Id3v2FieldSetterFilter(new Id3v2FieldSetterOptions("COMM", "Note for <file-name>", false, "eng", "mix")));

        Assert.Null(item.PreviewError);
        Assert.Equal("Note for take", item.Preview.AudioTagOverlay.GetField(AudioTagBlockKind.Id3v2, "COMM:eng:mix"));
    }

    [Fact]
    public void Office_document_info_setter_sets_properties_in_the_preview()
    {
        using var files = new FilterTestFiles();
        RenameItem item = files.Item("letter.docx");
        using (WordprocessingDocument doc = WordprocessingDocument.Create(item.Original.FullPath, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
        {
            doc.AddMainDocumentPart().Document = new Document(new Body(new Paragraph(new Run(new Text("Hello")))));
            // The file already has the title "Letter", which the only-if-empty title below must
            // keep.
            doc.PackageProperties.Title = "Letter";
        }

        FilterTestFiles.Run([item], new OfficeDocumentInfoSetterFilter(new OfficeDocumentInfoSetterOptions(
            Title: new("Reply", OnlyIfEmpty: true), Author: new("<file-name>"), Subject: null, Keywords: null, Category: null,
            Description: null, LastModifiedBy: null, Created: new("2024-05-01 09:30:00"), Modified: null)));

        Assert.Null(item.PreviewError);
        OfficeDocumentInfo office = item.Preview.Office!;
        Assert.Equal(("Letter", "letter", new DateTime(2024, 5, 1, 9, 30, 0)), (office.Title, office.Author, office.Created));
        Assert.Null(item.Original.Office!.Author);
        Assert.True(item.HasPreviewChanges());
    }

    [Fact]
    public void Go_turns_read_only_into_write_permission_and_writes_audio_and_office_tags_without_a_rename()
    {
        using var temp = new TempFolder();
        string text = temp.File("notes.txt");
        string wav = Path.Combine(temp.Path, "take.wav");
        File.WriteAllBytes(wav, SampleFiles.Wav());
        string docx = Path.Combine(temp.Path, "letter.docx");
        using (WordprocessingDocument doc = WordprocessingDocument.Create(docx, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
        {
            doc.AddMainDocumentPart().Document = new Document(new Body(new Paragraph(new Run(new Text("Hello")))));
        }

        // Runs the full Add, Preview, Commit path on one file and returns how many items the
        // commit reports as successes.
        static int Go(string path, Zenterel.Models.Filters.BaseFilter filter)
        {
            var list = new RenameList();
            list.Add([path], TempFolder.AddAll);
            list.Preview(TempFolder.Chain(filter));
            return list.Commit(new RenameCommitOptions()).Successes;
        }

        static AttributesSetterFilter ReadOnly(AttributeTriState state) =>
            new(new AttributesSetterOptions(state, AttributeTriState.Keep, AttributeTriState.Keep, AttributeTriState.Keep));

        Assert.Equal(1, Go(text, ReadOnly(AttributeTriState.Set)));
        // Setting read-only removes the write bit for user, group and other. Clearing it restores
        // user write.
        Assert.Equal((UnixFileMode)0, File.GetUnixFileMode(text) & (UnixFileMode.UserWrite | UnixFileMode.GroupWrite | UnixFileMode.OtherWrite));
        Assert.Equal(1, Go(text, ReadOnly(AttributeTriState.Clear)));
        Assert.Equal(UnixFileMode.UserWrite, File.GetUnixFileMode(text) & UnixFileMode.UserWrite);

        // Only the title changes, so no rename happens. The commit still counts one success and
        // the title is read back from the file.
        Assert.Equal(1, Go(wav, new AudioTagSetterFilter(new AudioTagSetterOptions(
            null, null, Title: new("Take one"), null, null, null, null, null, null, null, null, null, null, null, null, null, null, false))));
        Assert.Equal("Take one", TagLibFileAccess.Read(wav).Overlay.GetField(AudioTagBlockKind.RiffInfo, "INAM"));
        Assert.Equal(1, Go(docx, new OfficeDocumentInfoSetterFilter(new OfficeDocumentInfoSetterOptions(
            new("Reply"), null, null, null, null, null, null, null, null))));
        Assert.Equal("Reply", OfficeDocumentInfoIo.Read(docx).Title);
    }
}
