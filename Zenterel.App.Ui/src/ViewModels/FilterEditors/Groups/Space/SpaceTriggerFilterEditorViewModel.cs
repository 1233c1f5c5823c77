using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters.Space;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Space;

/// <summary>Space After / Space Around: the trigger characters and the neighbour check.</summary>
internal sealed partial class SpaceTriggerFilterEditorViewModel : FilterOptionsEditorViewModel
{
    [ObservableProperty]
    private string _chars = string.Empty;

    [ObservableProperty]
    private bool _validateNeighborOnInsert;

    public SpaceTriggerFilterEditorViewModel(FilterChainStepViewModel step) : base(step) => SyncFromFilter();

    protected override void SyncFromFilter() => LoadWithoutApplying(() =>
    {
        (Chars, ValidateNeighborOnInsert) = Step.Filter switch
        {
            SpaceAfterFilter after => (after.Options.Chars, after.Options.AlphaNumOnly),
            SpaceAroundFilter around => (around.Options.Chars, around.Options.AlphaNumOnly),
            _ => (Chars, ValidateNeighborOnInsert),
        };
    });

    partial void OnCharsChanged(string value) => _Apply();

    partial void OnValidateNeighborOnInsertChanged(bool value) => _Apply();

    private void _Apply()
    {
        if (IsLoading)
        {
            return;
        }

        switch (Step.Filter)
        {
            case SpaceAfterFilter after:
                ApplyIfChanged(after, after with { Options = new SpaceAfterOptions(Chars ?? string.Empty, ValidateNeighborOnInsert) });
                break;
            case SpaceAroundFilter around:
                ApplyIfChanged(around, around with { Options = new SpaceAroundOptions(Chars ?? string.Empty, ValidateNeighborOnInsert) });
                break;
        }
    }
}
