/*
 * Edits a token mover filter: a delimiter, which token to move and by how many places, each change
 * rebuilding the options through _Apply.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters.Formatting;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Formatting;

/// <summary>Token Mover: the delimiter, the token to move and by how many places.</summary>
internal sealed partial class TokenMoverFilterEditorViewModel : FilterOptionsEditorViewModel
{
    [ObservableProperty]
    private string _delimiter = string.Empty;

    [ObservableProperty]
    private decimal? _tokenNumber;

    [ObservableProperty]
    private decimal? _moveBy;

    public TokenMoverFilterEditorViewModel(FilterChainStepViewModel step) : base(step) => SyncFromFilter();

    protected override void SyncFromFilter()
    {
        if (Step.Filter is TokenMoverFilter filter)
        {
            LoadWithoutApplying(() =>
            {
                Delimiter = filter.Options.Delimiter;
                TokenNumber = filter.Options.TokenNumber;
                MoveBy = filter.Options.MoveBy;
            });
        }
    }

    partial void OnDelimiterChanged(string value) => _Apply();

    partial void OnTokenNumberChanged(decimal? value) => _Apply();

    partial void OnMoveByChanged(decimal? value) => _Apply();

    private void _Apply()
    {
        // Skips while loading or when the step holds a filter of another type.
        if (!IsLoading && Step.Filter is TokenMoverFilter filter)
        {
            // An empty token number becomes 1 and an empty move 0; both pass through ClampToInt
            // with bounds -9999 and 9999, so negative values go through, and a null delimiter
            // becomes empty.
            var options = new TokenMoverOptions(Delimiter ?? string.Empty, ClampToInt(TokenNumber ?? 1, -9999, 9999), ClampToInt(MoveBy ?? 0, -9999, 9999));
            ApplyIfChanged(filter, filter with { Options = options });
        }
    }
}
