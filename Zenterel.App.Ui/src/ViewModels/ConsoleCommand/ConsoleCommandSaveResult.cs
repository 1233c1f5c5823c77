/*
 * Holds the name, preset names and chain from a save.
 */
using Zenterel.Models.Filters;

namespace Zenterel.App.Ui.ViewModels.ConsoleCommand;

public sealed record ConsoleCommandSaveResult(
    string Name,
    IReadOnlyList<string> PresetNames,
    FilterChain SavedChain);
