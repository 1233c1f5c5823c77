using Zenterel.Engine.Migration;
using Zenterel.Engine.Presets;

namespace Zenterel.App.Ui.ViewModels.Migration;

/// <summary>
/// Imports ZENTEREL 7 presets using a pre-probed result and reports structured import results.
/// </summary>
public sealed class ImportZenterel7MigrationDialogViewModel : ViewModelBase
{
    private readonly Zenterel7UserDataProbeResult _probe;

    public ImportZenterel7MigrationDialogViewModel(Zenterel7UserDataProbeResult probe)
    {
        ArgumentNullException.ThrowIfNull(probe);

        _probe = probe;
    }

    /// <summary>
    /// Imports presets into the destination manager.
    /// </summary>
    public Zenterel7MigrationResult Import(PresetManager presetManager)
    {
        ArgumentNullException.ThrowIfNull(presetManager);

        if (!_probe.HasPresets)
        {
            return new Zenterel7MigrationResult();
        }

        return Zenterel7PresetImporter.ImportPresets(
            presetManager,
            _probe.PresetFilePaths,
            Zenterel7PresetConverter.DefaultListSearchDirectories(_probe.RootPath));
    }
}
