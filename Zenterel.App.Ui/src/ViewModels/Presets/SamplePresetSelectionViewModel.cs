using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.Models.Filters;

namespace Zenterel.App.Ui.ViewModels.Presets;

/// <summary>One sample preset of the Import Sample Presets list, with its checkbox.</summary>
public sealed partial class SamplePresetSelectionViewModel(FilterPreset preset, string description) : ObservableObject
{
    [ObservableProperty]
    private bool _isSelected;

    public FilterPreset Preset { get; } = preset;

    public string Name => Preset.Name;

    public string Description { get; } = description;
}
