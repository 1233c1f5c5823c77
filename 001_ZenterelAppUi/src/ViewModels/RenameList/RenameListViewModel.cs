/*
 * Holds the rename list's rows, the one selected row (null when none) and whether the legend is
 * shown; the generated properties notify bindings when they are set.
 */
using System.Collections.ObjectModel;
using Avalonia.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Zenterel.Engine.Configuration;
using Zenterel.Engine.Conflicts;
using Zenterel.Engine.Errors;

namespace Zenterel.App.Ui.ViewModels.RenameList;

public sealed partial class RenameListViewModel : ObservableObject
{
    public ObservableCollection<RenameListRowViewModel> Items { get; } = new();

    [ObservableProperty]
    private RenameListRowViewModel? _selectedItem;

    [ObservableProperty]
    private bool _isLegendVisible;
}
