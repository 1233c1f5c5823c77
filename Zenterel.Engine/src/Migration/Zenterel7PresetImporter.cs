using Zenterel.Engine.Presets;

namespace Zenterel.Engine.Migration;

/// <summary>
/// Imports Zenterel 7 presets (<c>*.mps</c>) into the active preset store.
/// </summary>
public static class Zenterel7PresetImporter {
    /// <summary>
    /// Upserts every readable preset in <paramref name="mpsFilePaths"/> into <paramref name="presetManager"/>.
    /// Names that already exist are skipped, so an existing preset wins. A file that cannot be read, or
    /// that resolves to no filters, is skipped with a warning. The store is saved once at the end, and
    /// only when something was added.
    /// </summary>
    public static Zenterel7MigrationResult ImportPresets(
        PresetManager presetManager,
        IReadOnlyList<string> mpsFilePaths,
        IReadOnlyList<string>? listSearchDirectories = null) {

        ArgumentNullException.ThrowIfNull(presetManager);
        ArgumentNullException.ThrowIfNull(mpsFilePaths);

        int added = 0;
        int nameCollisions = 0;
        int unconvertible = 0;
        List<string> warnings = [];

        foreach (string mpsFilePath in mpsFilePaths) {
            string presetName = Path.GetFileNameWithoutExtension(mpsFilePath);

            if (presetManager.NameToPreset.ContainsKey(presetName)) {
                // The active store already has a preset with this name; keep that one.
                nameCollisions++;
                continue;
            }

            Zenterel7PresetConversionResult result;
            try {
                result = Zenterel7PresetConverter.ConvertFile(mpsFilePath, listSearchDirectories);
            } catch (Exception ex) {
                unconvertible++;
                warnings.Add(_Note(presetName, $"could not read ({ex.Message})."));
                continue;
            }

            // Report the converter's own notes against the preset's converted name.
            foreach (string warning in result.Warnings) {
                warnings.Add(_Note(result.Preset.Name, warning));
            }

            if (result.Preset.Chain.Steps.Count == 0) {
                // A preset that resolved to no filters has nothing worth keeping.
                unconvertible++;
                warnings.Add(_Note(result.Preset.Name, "no filters imported"));
                continue;
            }

            presetManager.Upsert(result.Preset);
            added++;
        }

        if (added > 0) {
            presetManager.SavePresets();
        }

        return new Zenterel7MigrationResult {
            PresetsRequested = true,
            PresetsAdded = added,
            PresetsSkipped = nameCollisions + unconvertible,
            PresetsSkippedNameExists = nameCollisions,
            Warnings = warnings
        };
    }

    private static string _Note(string presetName, string reason) => $"\"{presetName}\": {reason}";
}
