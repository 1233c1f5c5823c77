using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Trimming;

/// <summary>
/// The trim editors' sample: the first Rename List item's name before and after the step's filter alone (run on a
/// copy, so the list is not touched). Refreshed whenever the step's filter changes.
/// </summary>
internal sealed partial class VisualTrimHelperViewModel : ObservableObject
{
    private readonly FilterChainStepViewModel _step;
    private readonly Func<IReadOnlyList<RenameItem>>? _resolveSampleRenameItems;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasSample))]
    private string _sampleBefore = string.Empty;

    [ObservableProperty]
    private string _sampleAfter = string.Empty;

    public VisualTrimHelperViewModel(FilterChainStepViewModel step, Func<IReadOnlyList<RenameItem>>? resolveSampleRenameItems)
    {
        _step = step;
        _resolveSampleRenameItems = resolveSampleRenameItems;
        Refresh();
    }

    public bool HasSample => SampleBefore.Length > 0;

    public void Refresh()
    {
        if (_resolveSampleRenameItems?.Invoke() is not [{ } sample, ..])
        {
            SampleBefore = SampleAfter = string.Empty;
            return;
        }

        var copy = new RenameItem(sample.Original.Clone());
        new FilterChain([new FilterChainStep(true, _step.Filter)]).ApplyTo([copy]);
        SampleBefore = sample.Original.Name;
        SampleAfter = copy.PreviewError is null ? copy.Preview.Name : copy.PreviewError.DisplayMessage;
    }
}
