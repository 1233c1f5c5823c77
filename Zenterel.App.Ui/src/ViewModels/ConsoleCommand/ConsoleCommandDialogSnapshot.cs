using System.Collections.Generic;

using Zenterel.Models.Config;
using Zenterel.Models.Filters;

namespace Zenterel.App.Ui.ViewModels.ConsoleCommand;

/// <summary>
/// Immutable read-only snapshot of the console-command dialog state: preset
/// names and their chains, the selected preset, sources, add mode,
/// include-subdirs, exe path, the live chain and the file-list source.
/// </summary>
public sealed record ConsoleCommandDialogSnapshot(
    IReadOnlyList<string> PresetNames,
    string SelectedPresetName,
    IReadOnlyList<string> Sources,
    RenameListAddMode AddMode,
    bool IncludeSubdirs,
    string ExePath,
    FilterChain LiveChain,
    IReadOnlyDictionary<string, FilterChain> PresetNameToChain,
    bool CanSaveCurrentChain,
    string FileListSource);
