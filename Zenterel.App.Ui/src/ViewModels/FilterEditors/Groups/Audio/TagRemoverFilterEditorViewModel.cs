/*
 * Edits a tag remover filter: either every tag is removed, or only the block kinds ticked in a
 * fixed list of rows. Each row holds one AudioTagBlockKind and calls back into the editor when its
 * tick changes, and the editor then rebuilds the options and passes them to ApplyIfChanged.
 * SyncFromFilter and the RemoveAll handler set row ticks inside LoadWithoutApplying, so those
 * changes made by code do not each apply the filter.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters.Audio;
using Zenterel.Models.Tags.Audio;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Audio;

/// <summary>One audio tag block kind the Tag Remover can remove.</summary>
internal sealed partial class TagRemoverBlockRowViewModel : ObservableObject
{
    /// <summary>
    /// Supplied by the owning editor and run after every change of IsSelected.
    /// </summary>
    private readonly Action _onSelectionChanged;

    [ObservableProperty]
    private bool _isSelected;

    public TagRemoverBlockRowViewModel(AudioTagBlockKind kind, string displayName, string toolTip, Action onSelectionChanged)
    {
        Kind = kind;
        DisplayName = displayName;
        ToolTip = toolTip;
        _onSelectionChanged = onSelectionChanged;
    }

    public AudioTagBlockKind Kind { get; }

    public string DisplayName { get; }

    public string ToolTip { get; }

    /// <summary>
    /// Runs for changes by code as well as by the user; the owner's _Apply skips while IsLoading is
    /// set.
    /// </summary>
    partial void OnIsSelectedChanged(bool value) => _onSelectionChanged();
}

/// <summary>Tag Remover (audio): remove every tag, or only the ticked block kinds.</summary>
internal sealed partial class TagRemoverFilterEditorViewModel : FilterOptionsEditorViewModel
{
    /// <summary>
    /// A change also raises the IsBlockSelectionEnabled notice, so the rows are enabled only while
    /// this is off.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsBlockSelectionEnabled))]
    private bool _removeAll = true;

    public TagRemoverFilterEditorViewModel(FilterChainStepViewModel step) : base(step)
    {
        // The row order here is the order shown and the order of the Blocks list built in _Apply.
        BlockKinds =
        [
            new(AudioTagBlockKind.Id3v2, "ID3v2", "MP3, AIFF, WAV: the ID3v2 tag.", _OnBlockChanged),
            new(AudioTagBlockKind.Id3v1, "ID3v1", "MP3: the 128-byte ID3v1 tag at the end of the file.", _OnBlockChanged),
            new(AudioTagBlockKind.Xiph, "Xiph comment", "FLAC, Ogg, Opus: the Vorbis comment block.", _OnBlockChanged),
            new(AudioTagBlockKind.Ape, "APE", "APE tag (MP3, Monkey's Audio, WavPack, Musepack).", _OnBlockChanged),
            new(AudioTagBlockKind.Apple, "Apple (MP4)", "M4A, MP4: the iTunes metadata atoms.", _OnBlockChanged),
            new(AudioTagBlockKind.Asf, "ASF (WMA)", "WMA, WMV: the ASF content descriptors.", _OnBlockChanged),
            new(AudioTagBlockKind.RiffInfo, "RIFF INFO", "WAV: the RIFF INFO list.", _OnBlockChanged),
        ];
        SyncFromFilter();
    }

    public IReadOnlyList<TagRemoverBlockRowViewModel> BlockKinds { get; }

    public bool IsBlockSelectionEnabled => !RemoveAll;

    protected override void SyncFromFilter()
    {
        if (Step.Filter is not TagRemoverFilter filter)
        {
            return;
        }

        LoadWithoutApplying(() =>
        {
            RemoveAll = filter.Options.RemoveAllTags;
            // A null Blocks list counts as empty, and duplicates collapse in the set.
            HashSet<AudioTagBlockKind> selected = [.. filter.Options.Blocks ?? []];
            foreach (TagRemoverBlockRowViewModel row in BlockKinds)
            {
                // With RemoveAll on, every row is unticked whatever Blocks holds.
                row.IsSelected = !RemoveAll && selected.Contains(row.Kind);
            }
        });
    }

    /// <summary>
    /// During SyncFromFilter this returns at once, so the sync's own ticks stand.
    /// </summary>
    partial void OnRemoveAllChanged(bool value)
    {
        if (IsLoading)
        {
            return;
        }

        // Turning RemoveAll on clears every tick without applying, so only the single _Apply below
        // runs and switching it off later starts with nothing ticked.
        if (value)
        {
            LoadWithoutApplying(() =>
            {
                foreach (TagRemoverBlockRowViewModel row in BlockKinds)
                {
                    row.IsSelected = false;
                }
            });
        }

        _Apply();
    }

    private void _OnBlockChanged() => _Apply();

    private void _Apply()
    {
        if (IsLoading || BlockKinds is null || Step.Filter is not TagRemoverFilter filter)
        {
            return;
        }

        // For example, RemoveAll off with ID3v1 and APE ticked gives (false, [Id3v1, Ape]) in row
        // order; with nothing ticked the list is empty, not null.
        TagRemoverOptions options = RemoveAll
            ? new TagRemoverOptions(true, null)
            : new TagRemoverOptions(false, [.. BlockKinds.Where(r => r.IsSelected).Select(r => r.Kind)]);
        ApplyIfChanged(filter, filter with { Options = options });
    }
}
