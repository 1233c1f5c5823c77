/*
 * Edits an Audio Tag Setter filter through one row view model per tag field, grouped into sections
 * for layout. The editor creates every row with its own _Apply as the change callback and indexes
 * it by key in _rows, which SyncFromFilter and _Apply read by fixed keys. Any row change rebuilds
 * the whole options record from every row's Spec and passes it to ApplyIfChanged. Seeding from a
 * file, either directly or from the first Rename List item, sets row values inside
 * ApplyDiscreteFill so the step's filter is replaced once.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters.Audio;
using Zenterel.Metadata.Audio;
using Zenterel.Models.Rename;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Audio;

/// <summary>What "Push" or a dropped file did to the Audio Tag Setter's fields.</summary>
internal enum AudioTagSetterFillFromResult
{
    /// <summary>
    /// Returned by SeedFromPath whenever the tags were read, even if none of the seeded values was
    /// usable.
    /// </summary>
    Filled,
    /// <summary>
    /// The Rename List had no items, so no file was read.
    /// </summary>
    EmptyRenameList,
    NotAudio,
    /// <summary>
    /// Any read status other than Ok or NotAudio; the fields are left as they were.
    /// </summary>
    NoValidTag,
}

/// <summary>
/// One audio field: <see cref="IsChecked"/> true sets it, null sets it only where it is empty, false leaves it alone;
/// typing a value into a field that is off turns it on.
/// </summary>
internal sealed partial class AudioTagSetterFieldRowViewModel : ObservableObject
{
    /// <summary>
    /// The owning editor's _Apply, called on every change of the checked state or the
    /// auto-increment flag, and of the value unless that change switches the row on.
    /// </summary>
    private readonly Action _onChanged;

    [ObservableProperty]
    private bool? _isChecked = false;

    [ObservableProperty]
    private string _value = string.Empty;

    [ObservableProperty]
    private bool _autoIncrement;

    public AudioTagSetterFieldRowViewModel(string key, string label, string toolTip, Action onChanged,
        string watermark = "", IReadOnlyList<string>? choices = null, bool acceptsReturn = false, bool supportsAutoIncrement = false)
    {
        Key = key;
        Label = label;
        ToolTip = toolTip;
        Watermark = watermark;
        // A null list becomes empty, so HasChoices is false for rows without a choice list.
        Choices = choices ?? [];
        AcceptsReturn = acceptsReturn;
        SupportsAutoIncrement = supportsAutoIncrement;
        _onChanged = onChanged;
    }

    public string Key { get; }

    public string Label { get; }

    public string ToolTip { get; }

    public string Watermark { get; }

    public IReadOnlyList<string> Choices { get; }

    public bool HasChoices => Choices.Count > 0;

    public bool AcceptsReturn { get; }

    public bool SupportsAutoIncrement { get; }

    /// <summary>The field's options (null when it is off).</summary>
    public AudioTagStringFieldOptions? Spec =>
        ThreeStateSetterSpec.Create(IsChecked, Value ?? string.Empty, (text, onlyIfEmpty) => new AudioTagStringFieldOptions(text, onlyIfEmpty));

    public void Load(AudioTagStringFieldOptions? spec)
    {
        // IsChecked is set before Value so that loading a row that is on does not go through the
        // off-to-on switch in OnValueChanged.
        IsChecked = ThreeStateSetterSpec.Mode(spec, s => s.OnlyIfEmpty);
        Value = spec?.Text ?? string.Empty;
    }

    partial void OnIsCheckedChanged(bool? value) => _onChanged();

    partial void OnAutoIncrementChanged(bool value) => _onChanged();

    partial void OnValueChanged(string value)
    {
        // Typing into an off row switches it on and returns: the IsChecked change already calls
        // _onChanged, so the editor rebuilds the options once, with the new text already in Value.
        if (IsChecked is false && !string.IsNullOrEmpty(value))
        {
            IsChecked = true;
            return;
        }

        _onChanged();
    }
}

/// <summary>A group box of the Audio Tag Setter: a leading row, two columns and trailing rows.</summary>
internal sealed class AudioTagSetterFieldSectionViewModel(
    string header,
    IReadOnlyList<AudioTagSetterFieldRowViewModel> leadingRows,
    IReadOnlyList<AudioTagSetterFieldRowViewModel> leftRows,
    IReadOnlyList<AudioTagSetterFieldRowViewModel> rightRows,
    IReadOnlyList<AudioTagSetterFieldRowViewModel> trailingRows)
{
    public string Header { get; } = header;

    public IReadOnlyList<AudioTagSetterFieldRowViewModel> LeadingRows { get; } = leadingRows;

    public IReadOnlyList<AudioTagSetterFieldRowViewModel> LeftRows { get; } = leftRows;

    public IReadOnlyList<AudioTagSetterFieldRowViewModel> RightRows { get; } = rightRows;

    public IReadOnlyList<AudioTagSetterFieldRowViewModel> TrailingRows { get; } = trailingRows;

    /// <summary>
    /// Rows in layout order: leading, left column, right column, trailing.
    /// </summary>
    public IEnumerable<AudioTagSetterFieldRowViewModel> AllRows => [.. LeadingRows, .. LeftRows, .. RightRows, .. TrailingRows];
}

/// <summary>
/// Audio Tag Setter: one three-state row per field (a value or a template), track auto-increment, and "Push" / a
/// dropped file to fill the fields from a file's tags.
/// </summary>
internal sealed class AudioTagSetterFilterEditorViewModel : FilterOptionsEditorViewModel
{
    /// <summary>
    /// Suggestions for the Genre row's choices; the row's value is still free text.
    /// </summary>
    private static readonly IReadOnlyList<string> s_Genres =
        ["Blues", "Classical", "Country", "Electronic", "Folk", "Hip-Hop", "Jazz", "Metal", "Pop", "R&B", "Rock", "Soundtrack"];

    private readonly Func<IReadOnlyList<RenameItem>>? _resolveSampleRenameItems;
    /// <summary>
    /// Row by key, filled by _Row in the constructor. Add throws on a repeated key, and every fixed
    /// key used by SyncFromFilter and _Apply must exist here.
    /// </summary>
    private readonly Dictionary<string, AudioTagSetterFieldRowViewModel> _rows = new(StringComparer.Ordinal);

    public AudioTagSetterFilterEditorViewModel(
        FilterChainStepViewModel step,
        Func<IReadOnlyList<RenameItem>>? resolveSampleRenameItems = null,
        Func<string, RenameItem?>? resolveRenameItemByFullPath = null)
        : base(step)
    {
        _resolveSampleRenameItems = resolveSampleRenameItems;
        // While this list is built, _Row already registers each row. Sections stays null until the
        // assignment ends, which _Apply checks for.
        Sections =
        [
            new("Song",
                [_Row("Title", "Title", "The song's title.", "<file-name>")],
                [_Row("Artist", "Artist", "The performing artist(s); separate several with ;."),
                 _Row("AlbumArtist", "Album artist", "The album's artist."),
                 _Row("Album", "Album", "The album's name."),
                 _Row("Composer", "Composer", "The composer(s)."),
                 _Row("Conductor", "Conductor", "The conductor.")],
                [_Row("Genre", "Genre", "The genre; pick one or type your own.", choices: s_Genres),
                 _Row("Year", "Year", "The year of the recording.", "yyyy"),
                 _Row("TrackNumber", "Track", "The track number.", "1", supportsAutoIncrement: true),
                 _Row("DiscNumber", "Disc", "The disc number.", "1"),
                 _Row("Bpm", "BPM", "Beats per minute.")],
                [_Row("Comment", "Comment", "A comment.", acceptsReturn: true)]),
            new("More",
                [],
                [_Row("Publisher", "Publisher", "The label or publisher."),
                 _Row("Copyright", "Copyright", "The copyright notice.")],
                [_Row("Language", "Language", "The language of the lyrics."),
                 _Row("TrackText", "Track text", "Written verbatim after Track (for example 3/12).", "3/12"),
                 _Row("DiscText", "Disc text", "Written verbatim after Disc (for example 1/2).", "1/2")],
                []),
        ];
        // Runs after Sections and _rows are complete, because loading indexes the rows by key.
        SyncFromFilter();
    }

    public IReadOnlyList<AudioTagSetterFieldSectionViewModel> Sections { get; }

    /// <summary>Fills the fields from the first Rename List item's tags.</summary>
    public AudioTagSetterFillFromResult PushFromRenameList()
    {
        IReadOnlyList<RenameItem> items = _resolveSampleRenameItems?.Invoke() ?? [];
        // Only the first item is used; an empty list returns without reading a file.
        return items.Count == 0 ? AudioTagSetterFillFromResult.EmptyRenameList : SeedFromPath(items[0].Original.FullPath);
    }

    /// <summary>Fills the fields from the tags of the audio file at <paramref name="path"/>.</summary>
    public AudioTagSetterFillFromResult SeedFromPath(string path)
    {
        // TryRead decides whether the path is audio and whether its tags were readable; values are
        // used only on Ok.
        AudioTagSetterSeedStatus status = AudioTagSetterSeedReader.TryRead(path, out AudioTagSetterSeedValues values);
        if (status == AudioTagSetterSeedStatus.NotAudio)
        {
            return AudioTagSetterFillFromResult.NotAudio;
        }

        // The fields stay untouched on both failure results.
        if (status != AudioTagSetterSeedStatus.Ok)
        {
            return AudioTagSetterFillFromResult.NoValidTag;
        }

        ApplyDiscreteFill(() =>
        {
            // Seven fields are seeded and the rest keep their values. Empty values and the text
            // "0" are skipped, so neither overwrites a row.
            foreach ((string key, string value) in new[]
                     {
                         ("Artist", values.Performers), ("Album", values.Album), ("Title", values.Title), ("Comment", values.Comment),
                         ("TrackNumber", values.Track), ("Year", values.Year), ("Genre", values.Genre),
                     })
            {
                if (!string.IsNullOrEmpty(value) && value != "0")
                {
                    // Setting a value on an off row also switches it on, through the row's
                    // OnValueChanged. Each resulting _Apply only stores the pending filter until
                    // the fill ends.
                    _rows[key].Value = value;
                }
            }
        });
        return AudioTagSetterFillFromResult.Filled;
    }

    protected override void SyncFromFilter()
    {
        if (Step.Filter is not AudioTagSetterFilter filter)
        {
            return;
        }

        AudioTagSetterOptions o = filter.Options;
        // Loaded under LoadWithoutApplying, so the rows' callbacks reach _Apply and stop at
        // IsLoading.
        LoadWithoutApplying(() =>
        {
            _rows["Artist"].Load(o.Artist);
            _rows["AlbumArtist"].Load(o.AlbumArtist);
            _rows["Title"].Load(o.Title);
            _rows["Album"].Load(o.Album);
            _rows["Genre"].Load(o.Genre);
            _rows["Comment"].Load(o.Comment);
            _rows["Publisher"].Load(o.Publisher);
            _rows["Copyright"].Load(o.Copyright);
            _rows["Composer"].Load(o.Composer);
            _rows["Conductor"].Load(o.Conductor);
            _rows["Language"].Load(o.Language);
            _rows["Year"].Load(o.Year);
            _rows["Bpm"].Load(o.Bpm);
            _rows["TrackNumber"].Load(o.TrackNumber);
            _rows["DiscNumber"].Load(o.DiscNumber);
            _rows["TrackText"].Load(o.TrackText);
            _rows["DiscText"].Load(o.DiscText);
            // Auto-increment lives on the TrackNumber row and is read back from it in _Apply.
            _rows["TrackNumber"].AutoIncrement = o.AutoIncrementTrackNumber;
        });
    }

    private AudioTagSetterFieldRowViewModel _Row(string key, string label, string toolTip, string watermark = "",
        IReadOnlyList<string>? choices = null, bool acceptsReturn = false, bool supportsAutoIncrement = false)
    {
        var row = new AudioTagSetterFieldRowViewModel(key, label, toolTip, _Apply, watermark, choices, acceptsReturn, supportsAutoIncrement);
        _rows.Add(key, row);
        return row;
    }

    private void _Apply()
    {
        // Sections is null while the constructor is still building rows, and a step holding
        // another filter type is never written.
        if (IsLoading || Sections is null || Step.Filter is not AudioTagSetterFilter filter)
        {
            return;
        }

        // Every field is taken from its row each time, so the new options reflect the current
        // state of all rows, not just the one that changed.
        ApplyIfChanged(filter, filter with
        {
            Options = new AudioTagSetterOptions(
                Artist: _rows["Artist"].Spec,
                AlbumArtist: _rows["AlbumArtist"].Spec,
                Title: _rows["Title"].Spec,
                Album: _rows["Album"].Spec,
                Genre: _rows["Genre"].Spec,
                Comment: _rows["Comment"].Spec,
                Publisher: _rows["Publisher"].Spec,
                Copyright: _rows["Copyright"].Spec,
                Composer: _rows["Composer"].Spec,
                Conductor: _rows["Conductor"].Spec,
                Language: _rows["Language"].Spec,
                Year: _rows["Year"].Spec,
                Bpm: _rows["Bpm"].Spec,
                TrackNumber: _rows["TrackNumber"].Spec,
                DiscNumber: _rows["DiscNumber"].Spec,
                TrackText: _rows["TrackText"].Spec,
                DiscText: _rows["DiscText"].Spec,
                AutoIncrementTrackNumber: _rows["TrackNumber"].AutoIncrement),
        });
    }
}
