namespace Zenterel.Engine.Migration;

/// <summary>What an import of previous-version presets did: counts and the collected notes ("&lt;preset&gt;": reason).</summary>
public sealed class Zenterel7MigrationResult
{
    /// <summary>True when an import was asked for (false for the empty result of an offer with nothing to import).</summary>
    public bool PresetsRequested { get; init; }

    public int PresetsAdded { get; init; }

    /// <summary>All presets not added: name already taken plus files that could not be converted.</summary>
    public int PresetsSkipped { get; init; }

    public int PresetsSkippedNameExists { get; init; }

    public IReadOnlyList<string> Warnings { get; init; } = [];

    /// <summary>The summary lines of the result dialog.</summary>
    public IReadOnlyList<string> BuildSummaryLines()
    {
        if (!PresetsRequested)
        {
            return ["No presets were imported."];
        }

        List<string> lines = [$"Presets imported: {PresetsAdded}"];
        if (PresetsSkippedNameExists > 0)
        {
            lines.Add($"Skipped, a preset of that name already exists: {PresetsSkippedNameExists}");
        }

        int unconvertible = PresetsSkipped - PresetsSkippedNameExists;
        if (unconvertible > 0)
        {
            lines.Add($"Skipped, could not be converted: {unconvertible}");
        }

        if (Warnings.Count > 0)
        {
            lines.Add($"Notes: {Warnings.Count}");
        }

        return lines;
    }
}
