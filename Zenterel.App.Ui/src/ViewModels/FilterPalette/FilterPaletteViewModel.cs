using System.Reflection;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Zenterel.Engine.Presets;
using Zenterel.Filters;
using Zenterel.Models.Filters;

namespace Zenterel.App.Ui.ViewModels.FilterPalette;

/// <summary>One filter of the palette: its [FilterPalette] name and class.</summary>
public sealed record FilterPaletteEntry(string DisplayName, Type FilterClass);

/// <summary>One palette group (a <see cref="FilterGroup"/>) with its filters by name.</summary>
public sealed record FilterPaletteGroup(FilterGroup Group, string DisplayName, IReadOnlyList<FilterPaletteEntry> Filters);

/// <summary>
/// The Filter Palette: every filter class of the filter assembly that carries [FilterPalette], grouped by
/// <see cref="FilterGroup"/>. Adding the selected one (button, menu, double-click, drag onto the chain) raises
/// <see cref="AddFilterRequested"/> with a new filter built from its saved defaults.
/// </summary>
public sealed partial class FilterPaletteViewModel : ViewModelBase
{
    private readonly FilterDefaultsStore _defaults;

    public FilterPaletteViewModel(FilterDefaultsStore defaults)
    {
        _defaults = defaults ?? throw new ArgumentNullException(nameof(defaults));
        Groups = Discover(typeof(FilterPaletteAttribute).Assembly);
        AddSelectedFilterFromPaletteCommand = new RelayCommand(() => Add(SelectedEntry), () => SelectedEntry is not null);
    }

    public IReadOnlyList<FilterPaletteGroup> Groups { get; }

    /// <summary>The palette tree's selection: a <see cref="FilterPaletteEntry"/> or a group.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(SelectedEntry))]
    [NotifyCanExecuteChangedFor(nameof(AddSelectedFilterFromPaletteCommand))]
    private object? _selectedItem;

    public FilterPaletteEntry? SelectedEntry => SelectedItem as FilterPaletteEntry;

    public IRelayCommand AddSelectedFilterFromPaletteCommand { get; }

    /// <summary>A new filter to append to the chain (the main window wires it to FilterChainViewModel.AddStep).</summary>
    public event Action<BaseFilter>? AddFilterRequested;

    /// <summary>Raises <see cref="AddFilterRequested"/> with <paramref name="entry"/>'s filter and its saved defaults.</summary>
    public void Add(FilterPaletteEntry? entry)
    {
        if (entry is not null)
        {
            AddFilterRequested?.Invoke(_defaults.CreateDefault(entry.FilterClass));
        }
    }

    /// <summary>The palette groups of <paramref name="assembly"/>'s filters, in <see cref="FilterGroup"/> order.</summary>
    public static IReadOnlyList<FilterPaletteGroup> Discover(Assembly assembly) =>
    [
        .. assembly.GetTypes()
            .Where(t => !t.IsAbstract && typeof(BaseFilter).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) is not null)
            .Select(t => (Type: t, Palette: t.GetCustomAttribute<FilterPaletteAttribute>()))
            .Where(x => x.Palette is not null)
            .GroupBy(x => x.Palette!.Group)
            .OrderBy(g => g.Key)
            .Select(g => new FilterPaletteGroup(g.Key, _GroupName(g.Key),
                [.. g.Select(x => new FilterPaletteEntry(x.Palette!.DisplayName, x.Type)).OrderBy(e => e.DisplayName, StringComparer.CurrentCultureIgnoreCase)])),
    ];

    private static string _GroupName(FilterGroup group) => group switch
    {
        FilterGroup.ImageTag => "Image Tag",
        _ => group.ToString(),
    };
}
