/*
 * Drives the rename-log dialog. It lists the log's runs as RenameLogListItem rows, shows the
 * selected run's full text, and offers Prepare Undo and Erase for that run. Selecting a row reads
 * that run from the log and renders it. Erase removes the run and rebuilds the list, which
 * reselects the first row. Prepare Undo asks for confirmation, stores the inverted run in
 * PreparedUndo and closes with true, while Close closes with false, so the caller should read
 * PreparedUndo only after true. File, access and JSON errors become text in the details pane or a
 * message through ShowErrorAsync.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Zenterel.Engine.RenameList;
using Zenterel.Models.Rename;

namespace Zenterel.App.Ui.ViewModels.LogDialog;

/// <summary>One run of the rename log in the dialog's list.</summary>
public sealed class RenameLogListItem(RenameLogRunInfo info)
{
    public RenameLogRunInfo Info { get; } = info;

    /// <summary>
    /// The "g" pattern gives the short date and short time in the user's culture.
    /// </summary>
    public string Title { get; } = info.Time.ToString("g", CultureInfo.CurrentCulture);

    /// <summary>
    /// For example, 3 items with preset Photos gives "3 item(s) · Photos"; with no preset, the
    /// separator and name are left out.
    /// </summary>
    public string Summary { get; } = $"{info.Count} item(s)" + (string.IsNullOrEmpty(info.PresetName) ? "" : $" · {info.PresetName}");
}

/// <summary>
/// The Rename Log dialog over the engine's <see cref="RenameLog"/>: the runs newest first, the selected run's entries,
/// Prepare Undo (after the injected confirmation the dialog closes with the run's inverse, which the main window loads
/// into the Rename List for GO) and Erase.
/// </summary>
public sealed partial class RenameLogDialogViewModel : ViewModelBase
{
    private readonly RenameLog _log;
    private readonly Func<string, string, Task<bool>> _confirmAsync;

    /// <param name="confirmAsync">(title, message) → true to go on; without it Prepare Undo does nothing.</param>
    public RenameLogDialogViewModel(RenameLog log, Func<string, string, Task<bool>>? confirmAsync = null)
    {
        _log = log;
        _confirmAsync = confirmAsync ?? ((_, _) => Task.FromResult(false));
        CloseCommand = new RelayCommand(() => CloseRequested?.Invoke(false));
        PrepareUndoCommand = new AsyncRelayCommand(_PrepareUndoAsync, () => SelectedLog is not null);
        EraseCommand = new AsyncRelayCommand(_EraseAsync, () => SelectedLog is not null);
        // Fills the list and selects the first run, which loads its details.
        _Reload(null);
    }

    public ObservableCollection<RenameLogListItem> Logs { get; } = [];

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(PrepareUndoCommand), nameof(EraseCommand))]
    private RenameLogListItem? _selectedLog;

    [ObservableProperty]
    private string _detailsText = string.Empty;

    /// <summary>The undo session Prepare Undo made (the selected run inverted), for the main window to load; else null.</summary>
    public RenameRun? PreparedUndo { get; private set; }

    public IRelayCommand CloseCommand { get; }

    public IAsyncRelayCommand PrepareUndoCommand { get; }

    public IAsyncRelayCommand EraseCommand { get; }

    public Action<bool>? CloseRequested { get; set; }

    public Func<string, string, Task>? ShowErrorAsync { get; set; }

    partial void OnSelectedLogChanged(RenameLogListItem? value)
    {
        if (value is null)
        {
            // The empty-list text appears only when there are no runs; a null selection while runs
            // exist leaves the pane blank.
            DetailsText = Logs.Count == 0 ? "No rename logs yet." : string.Empty;
            return;
        }

        try
        {
            // The run is read from the log again on each selection change rather than kept from an
            // earlier read.
            DetailsText = _Describe(_log.Read(value.Info.Id));
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or System.Text.Json.JsonException)
        {
            DetailsText = "This log cannot be read: " + ex.Message;
        }
    }

    /// <summary>
    /// Renders a header (the full date and time, the preset when set, the item count) and a blank
    /// line. Then, for each entry, it writes the old path, an arrow line with the new path, and one
    /// indented line per property change.
    /// </summary>
    private static string _Describe(RenameRun run)
    {
        var text = new StringBuilder();
        text.AppendLine(CultureInfo.CurrentCulture, $"{run.Time:F}");
        if (!string.IsNullOrEmpty(run.PresetName))
            text.AppendLine(CultureInfo.CurrentCulture, $"Preset: {run.PresetName}");
        text.AppendLine(CultureInfo.CurrentCulture, $"{run.Entries.Count} item(s)").AppendLine();
        foreach (RenameRunEntry entry in run.Entries)
        {
            text.AppendLine(entry.OldPath).AppendLine("  → " + entry.NewPath);
            foreach (RenamePropertyChange change in entry.Changes)
                text.AppendLine(CultureInfo.CurrentCulture, $"  {change.PropertyName}: {change.OldValue} → {change.NewValue}");
        }

        return text.ToString();
    }

    private async Task _PrepareUndoAsync()
    {
        if (SelectedLog is not { } selected)
            return;
        // ConfigureAwait(true) resumes on the dialog's context, so PreparedUndo and CloseRequested
        // are set and raised there.
        if (!await _confirmAsync("Prepare Undo", $"Replace the Rename List with the {selected.Info.Count} item(s) renamed on {selected.Title} and clear the Filter Chain? GO then puts them back.").ConfigureAwait(true))
            return;
        try
        {
            // PreparedUndo is set before the dialog closes, so the CloseRequested(true) handler
            // can read it. If PrepareUndo throws, PreparedUndo keeps its earlier value and the
            // dialog stays open.
            PreparedUndo = _log.PrepareUndo(selected.Info.Id);
            CloseRequested?.Invoke(true);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or System.Text.Json.JsonException)
        {
            await _ShowErrorAsync("Prepare Undo", ex.Message).ConfigureAwait(true);
        }
    }

    private async Task _EraseAsync()
    {
        if (SelectedLog is not { } selected)
            return;
        try
        {
            _log.Erase(selected.Info.Id);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            await _ShowErrorAsync("Erase Log", ex.Message).ConfigureAwait(true);
        }

        // The list is rebuilt even when Erase failed, and because no id is passed, the first run
        // is selected.
        _Reload(null);
    }

    /// <summary>
    /// With no error handler set, the failure is dropped and nothing is shown.
    /// </summary>
    private Task _ShowErrorAsync(string title, string message) =>
        ShowErrorAsync is null ? Task.CompletedTask : ShowErrorAsync(title, message);

    private void _Reload(string? selectId)
    {
        Logs.Clear();
        foreach (RenameLogRunInfo info in _log.List())
            Logs.Add(new RenameLogListItem(info));
        // Keeps the run whose id equals selectId, or else the first item. The callers here pass
        // null, so the first item is chosen.
        SelectedLog = Logs.FirstOrDefault(item => item.Info.Id == selectId) ?? Logs.FirstOrDefault();
        // The setter calls OnSelectedLogChanged only when the value changes. A list that is empty
        // while the selection was already null therefore needs this call to show the empty-list
        // text.
        if (SelectedLog is null)
            OnSelectedLogChanged(null);
    }
}
