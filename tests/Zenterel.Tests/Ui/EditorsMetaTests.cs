/*
 * Drives the editors of the metadata filters through their view models and checks what each one
 * writes back into its chain step. Every test goes through Open. Open wraps a filter in a step,
 * asks the editor factory for the editor and confirms that opening left the filter unchanged. By
 * default it also builds the editor's view and shows it on the headless platform. After editing, a
 * test casts the step's current filter back to its concrete type and reads the options it now
 * carries. Some editors also read sample rename items, which are passed in as a delegate.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.App.Ui.ViewModels.FilterEditors;
using Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Attributes;
using Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Audio;
using Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Document;
using Zenterel.App.Ui.ViewModels.FilterEditors.Groups.ImageTag;
using Zenterel.App.Ui.Views.FilterEditors;
using Zenterel.Filters;
using Zenterel.Filters.Attributes;
using Zenterel.Filters.Audio;
using Zenterel.Filters.Document;
using Zenterel.Filters.ImageTag;
using Zenterel.Models.Filters;
using Zenterel.Models.Media;
using Zenterel.Models.Rename;
using Zenterel.Models.Tags.Audio;
using Zenterel.Models.Tags.Image;

namespace Zenterel.Tests.Ui;

/// <summary>The metadata filters' editors (Attributes, Audio, ImageTag, Document): each edits its step's filter.</summary>
public sealed class EditorsMetaTests
{
    /// <summary>A step holding <paramref name="filter"/> and the editor the factory opens for it (its view is built when it has one).</summary>
    internal static (FilterChainStepViewModel Step, TEditor Editor) Open<TEditor>(
        BaseFilter filter, bool hasView = true, Func<IReadOnlyList<RenameItem>>? samples = null)
        where TEditor : FilterOptionsEditorViewModel
    {
        // The step is created enabled, and the editor writes into it, so tests read results from
        // step.Filter rather than from the filter they passed in.
        var step = new FilterChainStepViewModel(new FilterChainStep(true, filter));
        // IsAssignableFrom fails the test when the factory returns an editor of another type, and
        // it hands the editor back typed as TEditor.
        TEditor editor = Assert.IsAssignableFrom<TEditor>(FilterOptionsEditorFactory.Create(step, samples));
        // Opening an editor must not rewrite the filter, so the step still holds an equal filter.
        Assert.Equal(filter, step.Filter);
        if (hasView)
        {
            // The locator picks the view for the editor's type, and a TextBlock result is
            // rejected, so every editor checked here must have a real view.
            Control view = new FilterEditorViewLocator().Build(editor)!;
            Assert.IsNotType<TextBlock>(view);
            view.DataContext = editor;
            // Showing the view in a window lets it load and bind to the editor before the test
            // edits anything.
            new Window { Content = view }.Show();
        }

        return (step, editor);
    }

    [AvaloniaFact]
    public void DateTimeSetterEditorWritesTheTimestampAndTheCommittedDate()
    {
        var (step, editor) = Open<DateTimeSetterFilterEditorViewModel>(new DateTimeSetterFilter());

        editor.SelectedTimestampField = TimestampFieldChoice.For(TimestampField.Creation);
        editor.SetDate = true;
        editor.DateText = "2024-05-06";
        editor.CommitDateText();
        editor.SetTime = true;
        // SetNow runs after the typed date was committed, and the assertions show that it
        // overwrites that date with today's and fills the time.
        editor.SetNowCommand.Execute(null);

        DateTimeSetterOptions o = ((DateTimeSetterFilter)step.Filter).Options;
        Assert.Equal((TimestampField.Creation, true, DateTime.Now.ToString("yyyy-MM-dd")), (o.TimestampField, o.SetDate, o.Date));
        Assert.True(o.SetTime);
        // Only the HH:mm:ss shape of the time is checked, because its value depends on the clock.
        Assert.Matches(@"^\d\d:\d\d:\d\d$", o.Time);
    }

    [AvaloniaFact]
    public void TimeShifterEditorWritesFieldAmountAndUnit()
    {
        var (step, editor) = Open<TimeShifterFilterEditorViewModel>(new TimeShifterFilter());

        editor.SelectedTimestampField = TimestampFieldChoice.For(TimestampField.Access);
        editor.Amount = -3;
        editor.SelectedUnit = TimeShiftUnit.Day;

        // The three separate edits must all end up in one options record equal to (Access, -3,
        // Day), with the negative amount stored as given.
        Assert.Equal(new TimeShifterOptions(TimestampField.Access, -3, TimeShiftUnit.Day), ((TimeShifterFilter)step.Filter).Options);
    }

    [AvaloniaFact]
    public void AttributesSetterEditorWritesEachAttribute()
    {
        var (step, editor) = Open<AttributesSetterFilterEditorViewModel>(new AttributesSetterFilter());

        editor.ReadOnly = AttributeTriState.Set;
        editor.Hidden = AttributeTriState.Clear;

        // The two attributes the test does not touch stay at Keep, so only ReadOnly and Hidden
        // change in the written options.
        Assert.Equal(
            new AttributesSetterOptions(AttributeTriState.Set, AttributeTriState.Clear, AttributeTriState.Keep, AttributeTriState.Keep),
            ((AttributesSetterFilter)step.Filter).Options);
    }

    [AvaloniaFact]
    public void ImageTagRemoverEditorWritesTheTickedBlocks()
    {
        // The filter starts with All on and no block list, so the test shows that the editor
        // clears All and builds the list from the ticked rows.
        var (step, editor) = Open<ImageTagRemoverFilterEditorViewModel>(new ImageTagRemoverFilter(new ImageTagRemoverOptions(true, null)));

        editor.RemoveAll = false;
        // Ticking exactly one row gives a block list holding exactly that kind.
        editor.BlockRows.Single(r => r.Kind == ImageTagBlockKind.PngText).IsSelected = true;

        ImageTagRemoverOptions o = ((ImageTagRemoverFilter)step.Filter).Options;
        Assert.False(o.All);
        Assert.Equal([ImageTagBlockKind.PngText], o.Blocks!);
    }

    [AvaloniaFact]
    public void AudioTagRemoverEditorWritesTheTickedBlocks()
    {
        // This follows the same pattern as the image remover, but it starts from the filter's
        // default options and uses the Id3v1 row.
        var (step, editor) = Open<TagRemoverFilterEditorViewModel>(new TagRemoverFilter());

        editor.RemoveAll = false;
        editor.BlockKinds.Single(r => r.Kind == AudioTagBlockKind.Id3v1).IsSelected = true;

        TagRemoverOptions o = ((TagRemoverFilter)step.Filter).Options;
        Assert.False(o.RemoveAllTags);
        Assert.Equal([AudioTagBlockKind.Id3v1], o.Blocks!);
    }

    /// <summary>
    /// These are keys for the five image tag setters; the switch in the test maps each key to its
    /// filter type, and any other key falls to the image comment setter.
    /// </summary>
    public static TheoryData<string> ImageTagSetters => ["ImageTag", "Exif", "Xmp", "Png", "ImageComment"];

    [AvaloniaTheory]
    [MemberData(nameof(ImageTagSetters))]
    public void ImageTagSetterEditorsWriteAFieldOnlyIfEmpty(string kind)
    {
        BaseFilter filter = kind switch
        {
            "ImageTag" => new ImageTagSetterFilter(),
            "Exif" => new ExifTagSetterFilter(),
            "Xmp" => new XmpTagSetterFilter(),
            "Png" => new PngTagSetterFilter(),
            _ => new ImageCommentSetterFilter(),
        };
        // All five filters share one editor type, so the same field rows serve each of them; the
        // test takes the last row.
        var (step, editor) = Open<ImageTagSetterFilterEditorViewModel>(filter);
        var row = editor.FieldRows[^1];

        row.Text = "x";
        // A null IsActive is the row's third check state, and the written options show that it
        // means OnlyIfEmpty, with the row's text kept.
        row.IsActive = null;

        // ReadPacketOptions returns the written fields keyed by field key, so the row's FieldKey
        // finds its entry.
        var written = ((ImageTagSetterFilterBase)step.Filter).ReadPacketOptions();
        Assert.Equal(new ImageTagStringFieldOptions("x", OnlyIfEmpty: true), written[row.FieldKey]);
    }

    [AvaloniaFact]
    public void OfficeDocumentInfoSetterEditorWritesAFieldAndNowFillsADate()
    {
        var (step, editor) = Open<OfficeDocumentInfoSetterFilterEditorViewModel>(new OfficeDocumentInfoSetterFilter());

        // The first row maps to Title, and the first row with a date-now button maps to Created,
        // as the assertions below read them.
        editor.FieldRows[0].Text = "Report";
        editor.FieldRows.First(r => r.UsesDateNowButton).SetNowCommand.Execute(null);

        OfficeDocumentInfoSetterOptions o = ((OfficeDocumentInfoSetterFilter)step.Filter).Options;
        Assert.Equal(new OfficeDocumentInfoStringFieldOptions("Report", false), o.Title);
        // Created may hold more than the date, so only its start is compared with today.
        Assert.StartsWith(DateTime.Now.ToString("yyyy-MM-dd"), o.Created!.Text);
    }

    [AvaloniaFact]
    public void Id3v2FieldSetterEditorWritesFrameTextAndCommentLanguage()
    {
        var (step, editor) = Open<Id3v2FieldSetterFilterEditorViewModel>(new Id3v2FieldSetterFilter());

        // Picking the COMM frame is what makes the language field apply, and IsLanguageVisible
        // confirms that the view shows it.
        editor.SelectedFrame = editor.FrameChoices.Single(f => f.FrameId == "COMM");
        editor.Value = "<file-name>";
        editor.Language = "eng";
        editor.OnlyIfEmpty = true;

        Assert.True(editor.IsLanguageVisible);
        // The options hold the frame id, the value, the only-if-empty flag and the language in
        // that order, with the last member left null.
        Assert.Equal(new Id3v2FieldSetterOptions("COMM", "<file-name>", true, "eng", null), ((Id3v2FieldSetterFilter)step.Filter).Options);
    }

    [AvaloniaFact]
    public void AudioTagSetterEditorWritesAFieldAndPushReportsAnEmptyRenameList()
    {
        // The samples delegate returns an empty list, so pushing from the rename list has no file
        // to read.
        var (step, editor) = Open<AudioTagSetterFilterEditorViewModel>(new AudioTagSetterFilter(), samples: () => []);
        // The track row is found by key across every section's rows, not by position.
        AudioTagSetterFieldRowViewModel track = editor.Sections.SelectMany(s => s.AllRows).Single(r => r.Key == "TrackNumber");

        // The first leading row of the first section carries the Title, as the options assertion
        // shows.
        editor.Sections[0].LeadingRows[0].Value = "<file-name>";
        track.AutoIncrement = true;

        AudioTagSetterOptions o = ((AudioTagSetterFilter)step.Filter).Options;
        Assert.Equal(new AudioTagStringFieldOptions("<file-name>"), o.Title);
        Assert.True(o.AutoIncrementTrackNumber);
        // With no sample items, Push reports EmptyRenameList.
        Assert.Equal(AudioTagSetterFillFromResult.EmptyRenameList, editor.PushFromRenameList());

        // A temp text file with a unique name gives SeedFromPath a path that exists but is not
        // audio, and the finally block deletes it even when the assert fails.
        string text = Path.Combine(Path.GetTempPath(), $"zenterel-not-audio-{Guid.NewGuid():N}.txt");
        File.WriteAllText(text, "not audio");
        try
        {
            Assert.Equal(AudioTagSetterFillFromResult.NotAudio, editor.SeedFromPath(text));
        }
        finally
        {
            File.Delete(text);
        }
    }

    [AvaloniaFact]
    public void AudioTagSetterPushFillsTheFieldsFromTheFirstRenameListFile()
    {
        // SampleFiles owns the temp files and removes them when it is disposed at the end of the
        // test.
        using var files = new Zenterel.Tests.Metadata.SampleFiles();
        string path = files.Write("take.wav", Zenterel.Tests.Metadata.SampleFiles.Wav());
        var tagged = new Zenterel.Models.Tags.Audio.AudioTagOverlay();
        tagged.SetField(AudioTagBlockKind.RiffInfo, "INAM", "Morning Take");
        tagged.SetField(AudioTagBlockKind.RiffInfo, "IART", "Ann Example");
        // Two RIFF INFO fields are set on an overlay and written into the WAV; Apply gets both the
        // file's current overlay, read from disk, and the edited one.
        global::Zenterel.Metadata.Audio.Tags.AudioTagPersistence.Apply(path, global::Zenterel.Metadata.Audio.TagLibFileAccess.Read(path).Overlay, tagged);
        // The rename list holds a single item, the tagged WAV, so Push reads its tags.
        var (step, editor) = Open<AudioTagSetterFilterEditorViewModel>(new AudioTagSetterFilter(), samples: () => [new RenameItem(new FileMeta(path))]);

        Assert.Equal(AudioTagSetterFillFromResult.Filled, editor.PushFromRenameList());

        AudioTagSetterOptions o = ((AudioTagSetterFilter)step.Filter).Options;
        // INAM fills Title and IART fills Artist.
        Assert.Equal(("Morning Take", "Ann Example"), (o.Title?.Text, o.Artist?.Text));
    }

    [AvaloniaFact]
    public void DateTakenShifterMatchClocksSteppingThroughTheRenameListSetsTheShift()
    {
        using var files = new Zenterel.Tests.Metadata.SampleFiles();
        // Builds a rename item for a fresh JPEG and writes the given time into its preview's
        // DateTaken, using the field's first slot and creating the field if it is missing.
        RenameItem Photo(string name, DateTime taken)
        {
            var item = new RenameItem(new FileMeta(files.Write(name, Zenterel.Tests.Metadata.SampleFiles.Jpeg())));
            ImageTagOverlay overlay = item.Preview.ImageTagOverlay;
            overlay.FileKind = ImageTagFileKind.Jpeg;
            ImageTagFieldSlotIo.Write(overlay, ImageTagFields.For(ImageTagField.DateTaken).Slots[0], ImageTagFieldKind.DateTaken,
                null, taken, null, createIfMissing: true);
            return item;
        }

        // The right photo was taken at 12:00 and the wrong one at 09:00 on the same day, so the
        // expected shift is 3 hours.
        RenameItem[] items = [Photo("right.jpg", new DateTime(2024, 5, 6, 12, 0, 0)), Photo("wrong.jpg", new DateTime(2024, 5, 6, 9, 0, 0))];
        var (step, editor) = Open<DateTakenShifterFilterEditorViewModel>(new DateTakenShifterFilter(), samples: () => items);

        // Amount is written to the step at once, before any clock matching.
        editor.Amount = 5;
        Assert.Equal(5, ((DateTakenShifterFilter)step.Filter).Options.Amount);

        // The right card steps once and the wrong card twice, and the FileName check confirms that
        // each one lands on its intended photo.
        editor.RightCard.NextItemCommand.Execute(null);
        editor.WrongCard.NextItemCommand.Execute(null);
        editor.WrongCard.NextItemCommand.Execute(null);
        Assert.Equal(("right.jpg", "wrong.jpg"), (editor.RightCard.FileName, editor.WrongCard.FileName));
        Assert.NotEqual(editor.RightCard.DateText, editor.WrongCard.DateText);

        // UseThisShift takes right minus wrong, 12:00 - 09:00 = 3 hours, and replaces the amount 5
        // with 3 and the unit with Hour.
        editor.UseThisShiftCommand.Execute(null);

        Assert.Equal(new DateTakenShifterOptions(3, TimeShiftUnit.Hour), ((DateTakenShifterFilter)step.Filter).Options);
    }

    [AvaloniaFact]
    public void EveryMetadataFilterOfThePaletteOpensAnEditorWithAView()
    {
        // Scans the assembly that defines FilterPaletteAttribute for types carrying exactly one
        // such attribute, declared on the type itself, whose group is one of these four.
        FilterGroup[] groups = [FilterGroup.Attributes, FilterGroup.Audio, FilterGroup.ImageTag, FilterGroup.Document];
        Type[] filters = [.. typeof(FilterPaletteAttribute).Assembly.GetTypes().Where(t =>
            t.GetCustomAttributes(typeof(FilterPaletteAttribute), false) is [FilterPaletteAttribute a] && groups.Contains(a.Group))];

        foreach (Type type in filters)
        {
            // Each filter is created through its parameterless constructor and opened with its
            // view, so a filter lacking an editor, a view or that constructor fails here.
            Open<FilterOptionsEditorViewModel>((BaseFilter)Activator.CreateInstance(type)!);
        }

        // The lower bound keeps the test from passing when the scan finds few or no filters.
        Assert.True(filters.Length >= 14, $"{filters.Length} filters");
    }
}
