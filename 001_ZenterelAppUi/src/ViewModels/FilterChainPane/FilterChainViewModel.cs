/*
 * Holds the filter chain pane's commands for selected-filter help, removing steps by index, and
 * resetting or saving defaults. The main window view model reuses these same command instances.
 */
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Zenterel.Engine.Filters;
using Zenterel.App.Ui.ViewModels.StepsGrid;

namespace Zenterel.App.Ui.ViewModels.FilterChainPane;

public sealed partial class FilterChainViewModel : ObservableObject
{
    public IRelayCommand OpenSelectedFilterHelpCommand { get; }
    public IRelayCommand<IReadOnlyList<int>> RemoveStepsAtIndicesCommand { get; }
    public IRelayCommand ResetSelectedToDefaultsCommand { get; }
    public IRelayCommand SaveSelectedAsDefaultCommand { get; }
}
