using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters.Trimming;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Trimming;

/// <summary>Shrink Duplicate Characters: the character whose runs become one (an empty box leaves names unchanged).</summary>
internal sealed partial class ShrinkDuplicateCharactersFilterEditorViewModel : FilterOptionsEditorViewModel
{
    [ObservableProperty]
    private string _character = string.Empty;

    public ShrinkDuplicateCharactersFilterEditorViewModel(FilterChainStepViewModel step) : base(step) => SyncFromFilter();

    protected override void SyncFromFilter()
    {
        if (Step.Filter is ShrinkDuplicateCharactersFilter filter)
        {
            LoadWithoutApplying(() => Character = filter.Options.Character == '\0' ? string.Empty : filter.Options.Character.ToString());
        }
    }

    partial void OnCharacterChanged(string value)
    {
        if (IsLoading || Step.Filter is not ShrinkDuplicateCharactersFilter filter)
        {
            return;
        }

        char character = string.IsNullOrEmpty(value) ? '\0' : value[0];
        ApplyIfChanged(filter, filter with { Options = new ShrinkDuplicateCharactersOptions(character) });
    }
}
