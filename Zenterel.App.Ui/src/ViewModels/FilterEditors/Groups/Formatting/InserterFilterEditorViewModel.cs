/*
 * Edits an inserter filter: the text, a position, the origin it is counted from, and overwrite.
 * Each property change runs _Apply, which builds new options and passes them to ApplyIfChanged.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters.Formatting;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Formatting;

/// <summary>Inserter: the text (a template), its position from the beginning or the end, and overwrite.</summary>
internal sealed partial class InserterFilterEditorViewModel : FilterOptionsEditorViewModel
{
    [ObservableProperty]
    private string _insertText = string.Empty;

    [ObservableProperty]
    private decimal? _position;

    [ObservableProperty]
    private InserterOrigin _origin;

    [ObservableProperty]
    private bool _overwrite;

    public InserterFilterEditorViewModel(FilterChainStepViewModel step) : base(step) => SyncFromFilter();

    protected override void SyncFromFilter()
    {
        if (Step.Filter is InserterFilter filter)
        {
            LoadWithoutApplying(() =>
            {
                InsertText = filter.Options.Text;
                Position = filter.Options.Position;
                Origin = filter.Options.Origin;
                Overwrite = filter.Options.Overwrite;
            });
        }
    }

    partial void OnInsertTextChanged(string value) => _Apply();

    partial void OnPositionChanged(decimal? value) => _Apply();

    partial void OnOriginChanged(InserterOrigin value) => _Apply();

    partial void OnOverwriteChanged(bool value) => _Apply();

    private void _Apply()
    {
        // Skips while loading or when the step holds a filter of another type.
        if (!IsLoading && Step.Filter is InserterFilter filter)
        {
            // An empty position becomes 0 and passes through ClampToInt with bounds 0 and 9999, so
            // the direction is carried by Origin and not by the sign; null text becomes empty.
            var options = new InserterOptions(InsertText ?? string.Empty, ClampToInt(Position ?? 0, 0, 9999), Origin, Overwrite);
            ApplyIfChanged(filter, filter with { Options = options });
        }
    }
}
