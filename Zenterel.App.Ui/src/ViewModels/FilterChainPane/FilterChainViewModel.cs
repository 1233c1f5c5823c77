/*
 * Holds the filter chain pane's commands for selected-filter help, removing steps by index, and
 * resetting or saving defaults. The main window view model reuses these same command instances.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Zenterel.App.Ui.Services.Help;
using Zenterel.Engine.Filters;
using Zenterel.App.Ui.ViewModels.StepsGrid;
using Zenterel.Engine.Presets;
using Zenterel.Models.Filters;

namespace Zenterel.App.Ui.ViewModels.FilterChainPane;

public sealed partial class FilterChainViewModel : ObservableObject
{
    private readonly FilterDefaultsStore _defaults;

    public FilterChainViewModel(PresetManager presetManager, FilterDefaultsStore defaults)
    {
        PresetManager = presetManager ?? throw new ArgumentNullException(nameof(presetManager));
        _defaults = defaults ?? throw new ArgumentNullException(nameof(defaults));
        OpenSelectedFilterHelpCommand = new RelayCommand(_OpenSelectedFilterHelp, () => SelectedStep is not null);
        RemoveStepsAtIndicesCommand = new RelayCommand<IReadOnlyList<int>>(RemoveStepsAtIndices);
        ResetSelectedToDefaultsCommand = new RelayCommand(_ResetSelectedToDefaults, () => SelectedStep is not null);
        SaveSelectedAsDefaultCommand = new RelayCommand(_SaveSelectedAsDefault, () => SelectedStep is not null);
        Steps.CollectionChanged += _OnStepsChanged;
    }

    public IRelayCommand OpenSelectedFilterHelpCommand { get; }
    public IRelayCommand<IReadOnlyList<int>> RemoveStepsAtIndicesCommand { get; }
    public IRelayCommand ResetSelectedToDefaultsCommand { get; }
    public IRelayCommand SaveSelectedAsDefaultCommand { get; }

    public PresetManager PresetManager { get; }

    /// <summary>Confirmation asked before Clear (tests replace it; null clears without asking).</summary>
    public FilterChainUiHooks UiHooks { get; set; } = new();

    /// <summary>Where the help of the selected filter is looked for (the <c>Help</c> folder next to the program).</summary>
    internal HelpHost HelpHost { get; set; } = new();

    /// <summary>The steps grid's rows, in chain order.</summary>
    public ObservableCollection<FilterChainStepViewModel> Steps { get; } = [];

    /// <summary>The step the editor shows and the commands act on.</summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(OpenSelectedFilterHelpCommand), nameof(ResetSelectedToDefaultsCommand),
        nameof(SaveSelectedAsDefaultCommand), nameof(MoveSelectedUpCommand), nameof(MoveSelectedDownCommand))]
    private FilterChainStepViewModel? _selectedStep;

    /// <summary>The preset last loaded or saved (null after Clear).</summary>
    [ObservableProperty]
    private FilterPreset? _lastLoaded;

    /// <summary>The saved presets, for the pane's preset picker.</summary>
    public IReadOnlyList<FilterPreset> Presets => [.. PresetManager.Presets];

    /// <summary>
    /// Raised after every change of the chain (step added, removed, moved, switched on or off, its options or
    /// target edited, cleared, preset loaded): the main window re-runs the Rename List's preview with it.
    /// </summary>
    public event Action<FilterChain>? ChainChanged;

    /// <summary>Raised with the page looked for when the selected filter has no help page.</summary>
    public event Action<string>? HelpMissing;

    /// <summary>The chain as the engine runs it.</summary>
    public FilterChain ToChain() => new([.. Steps.Select(s => s.ToStep())]);

    /// <summary>Appends <paramref name="filter"/> as an enabled step and selects it (the palette's add).</summary>
    public void AddStep(BaseFilter filter)
    {
        ArgumentNullException.ThrowIfNull(filter);
        var step = new FilterChainStepViewModel(new FilterChainStep(true, filter));
        Steps.Add(step);
        SelectedStep = step;
    }

    /// <summary>Appends a new <paramref name="filterClass"/> filter with its saved defaults (a palette entry dropped on the chain).</summary>
    public void AddStepWithDefaults(Type filterClass) => AddStep(_defaults.CreateDefault(filterClass));

    /// <summary>Removes the steps at <paramref name="indices"/> (out-of-range indices are ignored).</summary>
    public void RemoveStepsAtIndices(IReadOnlyList<int>? indices)
    {
        foreach (int index in (indices ?? []).Distinct().Where(i => i >= 0 && i < Steps.Count).OrderDescending())
        {
            Steps.RemoveAt(index);
        }
    }

    /// <summary>Moves the step at <paramref name="from"/> to <paramref name="to"/> (drag in the steps grid).</summary>
    public void MoveStep(int from, int to)
    {
        if (from < 0 || from >= Steps.Count || to < 0 || to >= Steps.Count || from == to)
        {
            return;
        }

        FilterChainStepViewModel? selected = SelectedStep;
        Steps.Move(from, to);
        SelectedStep = selected;
    }

    [RelayCommand(CanExecute = nameof(_CanMoveSelectedUp))]
    private void MoveSelectedUp() => MoveStep(Steps.IndexOf(SelectedStep!), Steps.IndexOf(SelectedStep!) - 1);

    [RelayCommand(CanExecute = nameof(_CanMoveSelectedDown))]
    private void MoveSelectedDown() => MoveStep(Steps.IndexOf(SelectedStep!), Steps.IndexOf(SelectedStep!) + 1);

    private bool _CanMoveSelectedUp() => SelectedStep is not null && Steps.IndexOf(SelectedStep) > 0;

    private bool _CanMoveSelectedDown() => SelectedStep is not null && Steps.IndexOf(SelectedStep) < Steps.Count - 1;

    /// <summary>Removes every step once <see cref="FilterChainUiHooks.ConfirmClearAsync"/> agrees.</summary>
    [RelayCommand]
    private async Task ClearAsync()
    {
        if (Steps.Count == 0 || (UiHooks.ConfirmClearAsync is { } confirm && !await confirm()))
        {
            return;
        }

        LastLoaded = null;
        _ReplaceSteps([]);
    }

    /// <summary>Replaces the chain with <paramref name="preset"/>'s steps.</summary>
    [RelayCommand]
    private void LoadPreset(FilterPreset? preset)
    {
        if (preset is null)
        {
            return;
        }

        _ReplaceSteps(preset.Chain.Steps);
        LastLoaded = preset;
    }

    /// <summary>Saves the chain as the preset <paramref name="name"/> (replacing one of that name) and writes the presets.</summary>
    [RelayCommand]
    private void SaveAsPreset(string? name)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            return;
        }

        var preset = new FilterPreset(name.Trim(), ToChain());
        PresetManager.Upsert(preset);
        PresetManager.SavePresets();
        LastLoaded = preset;
        OnPropertyChanged(nameof(Presets));
    }

    private void _ResetSelectedToDefaults()
    {
        if (SelectedStep is { } step)
        {
            step.Filter = _defaults.CreateDefault(step.Filter.GetType());
        }
    }

    private void _SaveSelectedAsDefault()
    {
        if (SelectedStep is { } step)
        {
            _defaults.SaveAsDefault(step.Filter);
        }
    }

    private void _OpenSelectedFilterHelp()
    {
        if (SelectedStep is { } step && !HelpHost.TryOpen(HelpFileName(step.Filter), out string path))
        {
            HelpMissing?.Invoke(path);
        }
    }

    /// <summary>The help page of a filter: <c>filters/&lt;Type&gt;.html</c>.</summary>
    public static string HelpFileName(BaseFilter filter) => Path.Combine("filters", filter.Type + ".html");

    private void _ReplaceSteps(IEnumerable<FilterChainStep> steps)
    {
        Steps.CollectionChanged -= _OnStepsChanged;
        foreach (FilterChainStepViewModel old in Steps)
        {
            old.PropertyChanged -= _OnStepPropertyChanged;
        }

        Steps.Clear();
        foreach (FilterChainStep step in steps)
        {
            var row = new FilterChainStepViewModel(step);
            row.PropertyChanged += _OnStepPropertyChanged;
            Steps.Add(row);
        }

        Steps.CollectionChanged += _OnStepsChanged;
        SelectedStep = Steps.FirstOrDefault();
        _RaiseChainChanged();
    }

    private void _OnStepsChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        foreach (FilterChainStepViewModel removed in e.OldItems?.OfType<FilterChainStepViewModel>() ?? [])
        {
            removed.PropertyChanged -= _OnStepPropertyChanged;
        }

        foreach (FilterChainStepViewModel added in e.NewItems?.OfType<FilterChainStepViewModel>() ?? [])
        {
            added.PropertyChanged += _OnStepPropertyChanged;
        }

        if (SelectedStep is not null && !Steps.Contains(SelectedStep))
        {
            SelectedStep = null;
        }

        MoveSelectedUpCommand.NotifyCanExecuteChanged();
        MoveSelectedDownCommand.NotifyCanExecuteChanged();
        _RaiseChainChanged();
    }

    private void _OnStepPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(FilterChainStepViewModel.Enabled) or nameof(FilterChainStepViewModel.Filter))
        {
            _RaiseChainChanged();
        }
    }

    private void _RaiseChainChanged() => ChainChanged?.Invoke(ToChain());
}
