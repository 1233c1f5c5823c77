using Zenterel.Models.Config;

namespace Zenterel.Engine.ConsoleCommand;

/// <summary>
/// One-shot input bundle for <see cref="ConsoleCommandBuilder.Build"/>. Caller supplies everything
/// the shell command depends on (exe path, preset, sources, add mode) so the helper stays pure —
/// no config lookups, no environment access.
/// </summary>
public sealed record ConsoleCommandRequest(
    string ExePath,
    string PresetName,
    IReadOnlyList<string> Sources,
    RenameListAddMode AddMode,
    bool IncludeSubdirs,
    bool DryRun,
    bool ConfirmEachItem,
    bool ContinueOnRenameError);
