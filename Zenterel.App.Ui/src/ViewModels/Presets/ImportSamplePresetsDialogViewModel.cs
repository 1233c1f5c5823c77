using System.ComponentModel;
using System.Text.Json.Nodes;
using Zenterel.Engine.Presets;

namespace Zenterel.App.Ui.ViewModels.Presets;

/// <summary>
/// Filters ▸ Presets ▸ Import Samples: the sample presets shipped in Samples/SamplePresets.json (a JSON array of
/// presets as <see cref="PresetManager.ToJson"/> writes them, each with a "description"), listed with checkboxes;
/// <see cref="Import"/> adds the chosen ones to the preset library, skipping names that already exist.
/// </summary>
public sealed class ImportSamplePresetsDialogViewModel : ViewModelBase
{
    private readonly PresetManager _presetManager;

    public ImportSamplePresetsDialogViewModel(PresetManager presetManager, string? samplesFile = null)
    {
        _presetManager = presetManager;
        var json = JsonNode.Parse(File.ReadAllText(samplesFile ?? DefaultSamplesFile))!.AsArray();
        var warnings = new List<string>();
        Samples = [.. json.OfType<JsonObject>().Select(sample => new SamplePresetSelectionViewModel(
            PresetManager.FromJson(sample, warnings), sample["description"]?.GetValue<string>() ?? ""))];
        foreach (var sample in Samples)
            sample.PropertyChanged += _OnSamplePropertyChanged;
    }

    /// <summary>Samples/SamplePresets.json beside the program.</summary>
    public static string DefaultSamplesFile => Path.Combine(AppContext.BaseDirectory, "Samples", "SamplePresets.json");

    public IReadOnlyList<SamplePresetSelectionViewModel> Samples { get; }

    public bool HasSelection => Samples.Any(sample => sample.IsSelected);

    public string SummaryText => $"{Samples.Count(sample => sample.IsSelected)} of {Samples.Count} selected";

    public void SelectAll() => _SetAll(true);

    public void SelectNone() => _SetAll(false);

    /// <summary>Adds the selected samples whose names are not in the library yet, saves, and returns how many were added.</summary>
    public int Import()
    {
        var added = Samples.Where(sample => sample.IsSelected && !_presetManager.NameToPreset.ContainsKey(sample.Name)).ToList();
        added.ForEach(sample => _presetManager.Upsert(sample.Preset));
        if (added.Count > 0)
            _presetManager.SavePresets();
        return added.Count;
    }

    private void _SetAll(bool selected)
    {
        foreach (var sample in Samples)
            sample.IsSelected = selected;
    }

    private void _OnSamplePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        OnPropertyChanged(nameof(HasSelection));
        OnPropertyChanged(nameof(SummaryText));
    }
}
