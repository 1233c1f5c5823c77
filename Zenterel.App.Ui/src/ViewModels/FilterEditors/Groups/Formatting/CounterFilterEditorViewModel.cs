/*
 * Edits a counter filter's options. Instead of per-property handlers it overrides
 * OnPropertyChanged, so every change notice raised on this object, including the computed
 * IsCustomMode and IsSeparatorVisible notices, rebuilds the options and calls ApplyIfChanged.
 * SyncFromFilter loads all seven fields inside LoadWithoutApplying.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters.Formatting;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Formatting;

/// <summary>Counter: start, step, leading zeros, per-folder reset, position and separator.</summary>
internal sealed partial class CounterFilterEditorViewModel : FilterOptionsEditorViewModel
{
    [ObservableProperty]
    private decimal? _startValue;

    [ObservableProperty]
    private decimal? _incrementValue;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsCustomMode))]
    private CounterLeadingZerosMode _leadingZerosMode;

    [ObservableProperty]
    private decimal? _customLength;

    [ObservableProperty]
    private bool _resetPerFolder;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsSeparatorVisible))]
    private CounterPosition _position;

    [ObservableProperty]
    private string _separator = string.Empty;

    public CounterFilterEditorViewModel(FilterChainStepViewModel step) : base(step) => SyncFromFilter();

    /// <summary>
    /// Enum.GetValues lists every value of the enum, ordered by underlying value.
    /// </summary>
    public IReadOnlyList<CounterLeadingZerosMode> LeadingZerosModes { get; } = Enum.GetValues<CounterLeadingZerosMode>();

    /// <summary>
    /// Shows the custom length field only in Custom mode.
    /// </summary>
    public bool IsCustomMode => LeadingZerosMode == CounterLeadingZerosMode.Custom;

    /// <summary>
    /// The separator matters only when the counter is placed next to the name, not when it replaces
    /// it.
    /// </summary>
    public bool IsSeparatorVisible => Position != CounterPosition.Replace;

    protected override void SyncFromFilter()
    {
        if (Step.Filter is not CounterFilter filter)
        {
            return;
        }

        CounterOptions o = filter.Options;
        LoadWithoutApplying(() =>
        {
            StartValue = o.Start;
            IncrementValue = o.Step;
            LeadingZerosMode = o.LeadingZerosMode;
            CustomLength = o.CustomLength;
            ResetPerFolder = o.ResetPerFolder;
            Position = o.Position;
            Separator = o.Separator;
        });
    }

    protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
    {
        // The base call comes first, so the notice reaches listeners before the filter is updated.
        base.OnPropertyChanged(e);
        if (IsLoading || Step.Filter is not CounterFilter filter)
        {
            return;
        }

        // An empty start becomes 0 and an empty step 1, both bounded by the int range; custom
        // length is bounded 0 to 99 and a null separator becomes empty. One edit can bring two
        // notices, such as LeadingZerosMode and then IsCustomMode, and each builds the same
        // options.
        var options = new CounterOptions(ClampToInt(StartValue ?? 0, int.MinValue, int.MaxValue), ClampToInt(IncrementValue ?? 1, int.MinValue, int.MaxValue),
            LeadingZerosMode, ClampToInt(CustomLength ?? 0, 0, 99), ResetPerFolder, Position, Separator ?? string.Empty);
        ApplyIfChanged(filter, filter with { Options = options });
    }
}
