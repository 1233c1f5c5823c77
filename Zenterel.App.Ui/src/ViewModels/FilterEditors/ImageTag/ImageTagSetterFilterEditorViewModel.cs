/*
 * Edits the per-field text options of an image-tag setter filter, with
 * ImageTagSetterPacketAdapter.For(step.Filter) supplying the field list, the hints, and the
 * reading and rebuilding of the filter. Each field row holds a three-state IsActive and a Text,
 * and either change calls the editor's _ApplyOptions. SyncFromFilter hands _LoadRow to the adapter
 * to fill rows from the filter. _ApplyOptions hands _ToSpec to the adapter to build the next
 * filter, which goes to ApplyIfChanged. IsActive false means no option, true means always write
 * the text, and null means write it only if the tag is empty.
 */
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Zenterel.Filters.ImageTag;
using Zenterel.App.Ui.ViewModels.FilterChainPane;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.ImageTag;

internal sealed record ImageTagSetterEditorField(
    string FieldKey,
    string Label,
    string Tip,
    string Watermark = "",
    bool Multiline = false,
    bool UsesRatingCombo = false,
    bool UsesDateNowButton = false);

internal sealed partial class ImageTagSetterFieldRowViewModel : ObservableObject
{
    /// <summary>
    /// Offered as choices only to rows built with usesRatingCombo.
    /// </summary>
    private static readonly IReadOnlyList<string> _RatingSuggestions =
        ["0", "1", "2", "3", "4", "5"];

    private readonly Action _onChanged;
    /// <summary>
    /// The editor's ApplyDiscreteFill, which receives SetNow's Text and IsActive assignments as a
    /// single action.
    /// </summary>
    private readonly Action<Action> _applyDiscreteFill;

    [ObservableProperty]
    public partial bool? IsActive { get; set; } = false;

    [ObservableProperty]
    public partial string Text { get; set; } = string.Empty;

    public ImageTagSetterFieldRowViewModel(
        string fieldKey,
        string label,
        string tip,
        Action onChanged,
        Action<Action> applyDiscreteFill,
        string watermark = "",
        bool multiline = false,
        bool usesRatingCombo = false,
        bool usesDateNowButton = false)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(fieldKey);
        ArgumentException.ThrowIfNullOrWhiteSpace(label);
        ArgumentNullException.ThrowIfNull(tip);
        ArgumentNullException.ThrowIfNull(onChanged);
        ArgumentNullException.ThrowIfNull(applyDiscreteFill);

        FieldKey = fieldKey;
        Label = label;
        Tip = tip;
        Watermark = watermark;
        Multiline = multiline;
        UsesRatingCombo = usesRatingCombo;
        UsesDateNowButton = usesDateNowButton;
        _onChanged = onChanged;
        _applyDiscreteFill = applyDiscreteFill;
    }

    public string FieldKey { get; }
    public string Label { get; }
    public string Tip { get; }
    /// <summary>
    /// A tip made only of whitespace counts as no tip.
    /// </summary>
    public bool HasTip => !string.IsNullOrWhiteSpace(Tip);
    public string Watermark { get; }
    public bool Multiline { get; }
    public bool UsesRatingCombo { get; }
    public bool UsesDateNowButton { get; }
    public IReadOnlyList<string> RatingSuggestions =>
        UsesRatingCombo ? _RatingSuggestions : [];

    [RelayCommand]
    public void SetNow()
    {
        if (!UsesDateNowButton)
        {
            return;
        }

        // Text is assigned first so that the row is activated through OnTextChanged. If Text
        // already held the same value, OnTextChanged does not run, so the check below activates
        // the row. A null state stays null.
        _applyDiscreteFill(() =>
        {
            Text = Zenterel.Models.Tags.Image.ImageTagFieldText.FormatDateTaken(DateTime.Now);
            if (IsActive is false)
            {
                IsActive = true;
            }
        });
    }

    partial void OnIsActiveChanged(bool? value)
    {
        _onChanged();
    }

    partial void OnTextChanged(string value)
    {
        // Typing into an inactive row turns it on. The IsActive change itself calls _onChanged, so
        // returning here avoids a second call. Example: false with "" becoming "4" gives IsActive
        // true and one callback. Clearing the text never turns a row off.
        if (IsActive is false && !string.IsNullOrEmpty(value))
        {
            IsActive = true;
            return;
        }

        _onChanged();
    }
}

internal sealed partial class ImageTagSetterFilterEditorViewModel : FilterOptionsEditorViewModel
{
    private readonly ImageTagSetterPacketAdapter _packet;
    private readonly Dictionary<string, ImageTagSetterFieldRowViewModel> _keyToRow;

    public string FileTypeHint { get; }
    public string ExtraHint { get; }
    public bool HasExtraHint => !string.IsNullOrWhiteSpace(ExtraHint);
    public IReadOnlyList<ImageTagSetterFieldRowViewModel> FieldRows { get; }

    public ImageTagSetterFilterEditorViewModel(FilterChainStepViewModel step)
        : base(step)
    {
        // The adapter is chosen from the filter present at construction, so the set of fields and
        // their keys stays fixed for this editor.
        _packet = ImageTagSetterPacketAdapter.For(step.Filter);
        FileTypeHint = _packet.FileTypeHint;
        ExtraHint = _packet.ExtraHint;

        var rows = new List<ImageTagSetterFieldRowViewModel>();
        rows.AddRange(_packet.Fields.Select(field => new ImageTagSetterFieldRowViewModel(
            field.FieldKey,
            field.Label,
            field.Tip,
            _ApplyOptions,
            ApplyDiscreteFill,
            field.Watermark,
            field.Multiline,
            field.UsesRatingCombo,
            field.UsesDateNowButton)));
        FieldRows = new Zenterel.Settings.Avalonia.Data.BulkObservableCollection<ImageTagSetterFieldRowViewModel>(rows);
        // Ordinal keys, so "Title" and "title" would be different rows. A duplicate FieldKey from
        // the adapter makes ToDictionary throw.
        _keyToRow = FieldRows.ToDictionary(row => row.FieldKey, StringComparer.Ordinal);
        SyncFromFilter();
    }

    protected override void SyncFromFilter()
    {
        LoadWithoutApplying(() => _packet.Load(Step.Filter, _LoadRow));
    }

    private void _ApplyOptions()
    {
        if (IsLoading)
        {
            return;
        }

        var next = _packet.WithOptions(Step.Filter, _ToSpec);
        ApplyIfChanged(Step.Filter, next);
    }

    private void _LoadRow(
        string fieldKey,
        ImageTagStringFieldOptions? spec)
    {
        var row = _Row(fieldKey);
        // The mode is set before Text, so a non-empty Text never arrives on a row still marked
        // inactive. That keeps OnTextChanged from forcing IsActive to true while loading.
        row.IsActive = _ModeFromSpec(spec);
        row.Text = spec?.Text ?? string.Empty;
    }

    private ImageTagStringFieldOptions? _ToSpec(string fieldKey)
    {
        var row = _Row(fieldKey);
        if (row.IsActive is false)
        {
            return null;
        }

        // Example: a null row with Text "x" gives ("x", OnlyIfEmpty true), and a true row gives
        // ("x", false).
        var onlyIfEmpty = row.IsActive is null;
        return new ImageTagStringFieldOptions(row.Text, onlyIfEmpty);
    }

    /// <summary>
    /// Inverse of _ToSpec: a missing spec means false, OnlyIfEmpty means null, and anything else
    /// means true.
    /// </summary>
    private static bool? _ModeFromSpec(ImageTagStringFieldOptions? spec)
    {
        if (spec is null)
        {
            return false;
        }

        if (spec.OnlyIfEmpty)
        {
            return null;
        }

        return true;
    }

    /// <summary>
    /// An unknown key throws KeyNotFoundException, so the adapter may only ask for keys from its
    /// own Fields.
    /// </summary>
    private ImageTagSetterFieldRowViewModel _Row(string fieldKey) =>
        _keyToRow[fieldKey];
}
