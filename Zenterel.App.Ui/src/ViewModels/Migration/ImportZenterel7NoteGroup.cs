/*
 * Pairs one preset name with the reason strings recorded against it.
 */
using System.Collections.Generic;

namespace Zenterel.App.Ui.ViewModels.Migration;

public sealed record ImportZenterel7NoteGroup(string PresetName, IReadOnlyList<string> Reasons);
