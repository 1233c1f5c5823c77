/*
 * Carries the fixed text an import result view shows: summary lines, notes grouped per preset, and
 * an overflow message, each paired with a flag saying whether it exists.
 */
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Zenterel.App.Ui.ViewModels.Migration;

public sealed partial class ImportZenterel7ResultDisplay : ObservableObject
{
    public IReadOnlyList<string> SummaryLines { get; }
    public bool HasNotes { get; }
    public IReadOnlyList<ImportZenterel7NoteGroup> NoteGroups { get; }
    public string MoreNotesText { get; }
    public bool HasMoreNotes { get; }
}
