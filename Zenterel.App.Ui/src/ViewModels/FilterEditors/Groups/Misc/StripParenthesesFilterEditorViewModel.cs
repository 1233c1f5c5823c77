using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters.Misc;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Misc;

/// <summary>Strip Parentheses: the bracket kind and whether their contents go too.</summary>
internal sealed partial class StripParenthesesFilterEditorViewModel : FilterOptionsEditorViewModel
{
    [ObservableProperty]
    private ParenthesisType _stripParenthesesType;

    [ObservableProperty]
    private bool _removeContents;

    public StripParenthesesFilterEditorViewModel(FilterChainStepViewModel step) : base(step) => SyncFromFilter();

    protected override void SyncFromFilter()
    {
        if (Step.Filter is StripParenthesesFilter filter)
        {
            LoadWithoutApplying(() =>
            {
                StripParenthesesType = filter.Options.ParenthesisType;
                RemoveContents = filter.Options.RemoveContents;
            });
        }
    }

    partial void OnStripParenthesesTypeChanged(ParenthesisType value) => _Apply();

    partial void OnRemoveContentsChanged(bool value) => _Apply();

    private void _Apply()
    {
        if (!IsLoading && Step.Filter is StripParenthesesFilter filter)
        {
            ApplyIfChanged(filter, filter with { Options = filter.Options with { ParenthesisType = StripParenthesesType, RemoveContents = RemoveContents } });
        }
    }
}
