using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters.Space;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Space;

/// <summary>Space Character: the word separator (one character) and the strings replaced by it (one per line).</summary>
internal sealed partial class SpaceCharacterFilterEditorViewModel : FilterOptionsEditorViewModel
{
    [ObservableProperty]
    private string _spaceChar = " ";

    [ObservableProperty]
    private string _replacements = string.Empty;

    public SpaceCharacterFilterEditorViewModel(FilterChainStepViewModel step) : base(step) => SyncFromFilter();

    protected override void SyncFromFilter()
    {
        if (Step.Filter is SpaceCharacterFilter filter)
        {
            LoadWithoutApplying(() =>
            {
                SpaceChar = filter.Options.SpaceChar.ToString();
                Replacements = string.Join(Environment.NewLine, filter.Options.Replacements);
            });
        }
    }

    partial void OnSpaceCharChanged(string value) => _Apply();

    partial void OnReplacementsChanged(string value) => _Apply();

    private void _Apply()
    {
        if (IsLoading || Step.Filter is not SpaceCharacterFilter filter || string.IsNullOrEmpty(SpaceChar))
        {
            return;
        }

        List<string> replacements = [.. (Replacements ?? string.Empty).Split(['\r', '\n'], StringSplitOptions.RemoveEmptyEntries)];
        var options = new SpaceCharacterOptions(SpaceChar[0],
            replacements.SequenceEqual(filter.Options.Replacements) ? filter.Options.Replacements : replacements);
        ApplyIfChanged(filter, filter with { Options = options });
    }
}
