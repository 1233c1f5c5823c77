/*
 * Edits the options of an ID3v2 field setter filter through observable properties bound to the
 * view, with a fixed list of frame choices feeding the frame combo. SyncFromFilter copies the
 * filter's options into the properties inside LoadWithoutApplying, and _Apply returns early while
 * IsLoading is set, so loaded values are not written back. After that, each property change runs
 * _Apply, which builds a new options record and passes it to ApplyIfChanged. Language and
 * description go into the options only for frames that have them, as told by HasLanguage and
 * HasDescription.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters.Audio;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Audio;

/// <summary>An ID3v2 frame the ID3v2 Field Setter offers: its id, combo text and tip.</summary>
internal sealed record Id3v2FrameChoice(string FrameId, string Name)
{
    /// <summary>
    /// The order here is the combo order, and All[0] (TIT2) is the default selection of a new
    /// editor; For matches FrameId exactly and case-sensitively.
    /// </summary>
    public static IReadOnlyList<Id3v2FrameChoice> All { get; } =
    [
        new("TIT2", "Title"),
        new("TPE1", "Artist"),
        new("TPE2", "Album artist"),
        new("TALB", "Album"),
        new("TCON", "Genre"),
        new("TRCK", "Track number"),
        new("TPOS", "Disc number"),
        new("TDRC", "Recording time (year)"),
        new("TYER", "Year (ID3v2.3)"),
        new("TCOM", "Composer"),
        new("TPE3", "Conductor"),
        new("TIT1", "Grouping"),
        new("TIT3", "Subtitle"),
        new("TPUB", "Publisher"),
        new("TCOP", "Copyright"),
        new("TBPM", "Beats per minute"),
        new("TLAN", "Language"),
        new("TENC", "Encoded by"),
        new("COMM", "Comment"),
        new("USLT", "Lyrics"),
        new("TXXX", "User-defined text"),
    ];

    /// <summary>True for the frames told apart by a language (COMM, USLT).</summary>
    public bool HasLanguage => FrameId is "COMM" or "USLT";

    /// <summary>True for the frames told apart by a description (COMM, USLT, TXXX).</summary>
    public bool HasDescription => HasLanguage || FrameId == "TXXX";

    /// <summary>
    /// For example "TPE1 – Artist"; ToString returns this, so a control showing the object without
    /// a template shows the same text.
    /// </summary>
    public string DisplayName => $"{FrameId} – {Name}";

    /// <summary>
    /// For example, COMM gives "COMM: Comment. Frames of this kind are told apart by their language
    /// and description.", and TXXX names only the description.
    /// </summary>
    public string ToolTip => HasDescription
        ? $"{FrameId}: {Name}. Frames of this kind are told apart by their {(HasLanguage ? "language and description" : "description")}."
        : $"{FrameId}: {Name}.";

    /// <summary>The choice for <paramref name="frameId"/>; an id outside the list gets its own entry.</summary>
    public static Id3v2FrameChoice For(string frameId) =>
        All.FirstOrDefault(c => c.FrameId == frameId) ?? new Id3v2FrameChoice(frameId, frameId);

    public override string ToString() => DisplayName;
}

/// <summary>ID3v2 Field Setter: the frame, its text (a template), language and description where the frame has them, only-if-empty.</summary>
internal sealed partial class Id3v2FieldSetterFilterEditorViewModel : FilterOptionsEditorViewModel
{
    /// <summary>
    /// A frame change also raises notices for both visibility flags, so the language and
    /// description fields show or hide with it.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsLanguageVisible), nameof(IsDescriptionVisible))]
    private Id3v2FrameChoice _selectedFrame = Id3v2FrameChoice.All[0];

    [ObservableProperty]
    private string _value = string.Empty;

    [ObservableProperty]
    private string _language = string.Empty;

    [ObservableProperty]
    private string _description = string.Empty;

    [ObservableProperty]
    private bool _onlyIfEmpty;

    public Id3v2FieldSetterFilterEditorViewModel(FilterChainStepViewModel step) : base(step)
    {
        // This is a copy of All, so an unknown frame id added by SyncFromFilter goes into this
        // editor's list only and not into the shared static list.
        FrameChoices = [.. Id3v2FrameChoice.All];
        SyncFromFilter();
    }

    public List<Id3v2FrameChoice> FrameChoices { get; }

    public bool IsLanguageVisible => SelectedFrame?.HasLanguage == true;

    public bool IsDescriptionVisible => SelectedFrame?.HasDescription == true;

    protected override void SyncFromFilter()
    {
        if (Step.Filter is not Id3v2FieldSetterFilter filter)
        {
            return;
        }

        Id3v2FieldSetterOptions o = filter.Options;
        // For returns the shared instance for a listed id; for an unlisted id it builds a new
        // record with the id as its name, and record value equality lets Contains find one added
        // on an earlier sync, so it is not added twice.
        Id3v2FrameChoice frame = Id3v2FrameChoice.For(o.FrameId);
        if (!FrameChoices.Contains(frame))
        {
            FrameChoices.Add(frame);
        }

        LoadWithoutApplying(() =>
        {
            SelectedFrame = frame;
            Value = o.Text;
            // A null language or description is shown as an empty box.
            Language = o.Language ?? string.Empty;
            Description = o.Description ?? string.Empty;
            OnlyIfEmpty = o.OnlyIfEmpty;
        });
    }

    /// <summary>
    /// Every handler funnels into _Apply, so one edit rebuilds the whole options record.
    /// </summary>
    partial void OnSelectedFrameChanged(Id3v2FrameChoice value) => _Apply();

    partial void OnValueChanged(string value) => _Apply();

    partial void OnLanguageChanged(string value) => _Apply();

    partial void OnDescriptionChanged(string value) => _Apply();

    partial void OnOnlyIfEmptyChanged(bool value) => _Apply();

    private void _Apply()
    {
        // A combo can set SelectedFrame to null; nothing is applied then.
        if (IsLoading || SelectedFrame is null || Step.Filter is not Id3v2FieldSetterFilter filter)
        {
            return;
        }

        // Language is trimmed and a blank one becomes null; description is kept as typed and only
        // an empty one becomes null. For a frame without these fields both are sent as null even
        // if the boxes still hold text, so switching from COMM to TIT2 and back sends them again.
        ApplyIfChanged(filter, filter with
        {
            Options = new Id3v2FieldSetterOptions(
                SelectedFrame.FrameId,
                Value ?? string.Empty,
                OnlyIfEmpty,
                IsLanguageVisible && !string.IsNullOrWhiteSpace(Language) ? Language.Trim() : null,
                IsDescriptionVisible && !string.IsNullOrEmpty(Description) ? Description : null),
        });
    }
}
