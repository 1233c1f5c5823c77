using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Models.Rename;

namespace Zenterel.App.Ui.ViewModels.FilterEditors;

/// <summary>
/// The Filter Editor pane: shows the options editor (<see cref="FilterOptionsEditorFactory"/>) of the chain's selected
/// step, giving it the Rename List's items as samples. Views find an editor's view by name (FilterEditorViewLocator).
/// </summary>
public sealed partial class FilterEditorViewModel : ViewModelBase
{
    private readonly FilterChainViewModel _chain;
    private readonly IRenameListSamples? _samples;
    private FilterChainStepViewModel? _step;

    public FilterEditorViewModel(FilterChainViewModel chain, IRenameListSamples? samples)
    {
        _chain = chain ?? throw new ArgumentNullException(nameof(chain));
        _samples = samples;
        _chain.PropertyChanged += _OnChainPropertyChanged;
        _Open(_chain.SelectedStep);
    }

    /// <summary>The selected step's editor; null when no step is selected or its filter has no options.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasEditor), nameof(EmptyText))]
    private FilterOptionsEditorViewModel? _editor;

    /// <summary>The selected filter's name (the pane's heading).</summary>
    [ObservableProperty]
    private string _title = string.Empty;

    public bool HasEditor => Editor is not null;

    /// <summary>What the pane says when there is no editor.</summary>
    public string EmptyText => Editor is not null ? string.Empty
        : _step is null ? "Select a filter in the Filter Chain to edit its options."
        : "This filter has no options.";

    private void _OnChainPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(FilterChainViewModel.SelectedStep))
        {
            _Open(_chain.SelectedStep);
        }
    }

    private void _Open(FilterChainStepViewModel? step)
    {
        if (_step is not null)
        {
            _step.PropertyChanged -= _OnStepPropertyChanged;
        }

        (Editor as IDisposable)?.Dispose();
        _step = step;
        Title = step?.DisplayName ?? string.Empty;
        if (step is null)
        {
            Editor = null;
            return;
        }

        step.PropertyChanged += _OnStepPropertyChanged;
        Editor = FilterOptionsEditorFactory.Create(step, _SampleRenameItems, _RenameItemByFullPath);
    }

    // The step's filter replaced from outside the editor (reset to defaults): show the new options.
    private void _OnStepPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(FilterChainStepViewModel.Filter) && Editor is { IsApplying: false } editor)
        {
            editor.Reload();
        }
    }

    private IReadOnlyList<RenameItem> _SampleRenameItems() => _samples?.GetSampleRenameItems() ?? [];

    private RenameItem? _RenameItemByFullPath(string fullPath) => _samples?.FindItemByFullPath(fullPath);
}
