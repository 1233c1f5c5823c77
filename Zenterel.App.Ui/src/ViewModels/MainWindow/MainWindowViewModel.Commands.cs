/*
 * Bodies of the main window's menu commands. Each one gets the owner window through DialogOwner
 * and returns quietly when there is none. It then opens a picker or dialog on that window and
 * reports the outcome in StatusHint, the status bar text. Settings go through ConfigStore, and I/O
 * and access errors become status bar warnings instead of exceptions. Every await uses
 * ConfigureAwait(true), so the code after a dialog resumes on the UI thread that owns these
 * properties. The Rename List, Filter Chain and preset library used here are the pane view models
 * and services the constructor sets up.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls;
using CommunityToolkit.Mvvm.Input;
using Avalonia.Platform.Storage;

using Zenterel.App.Ui.Services.FileList;
using Zenterel.App.Ui.Services.Shell;
using Zenterel.App.Ui.ViewModels.About;
using Zenterel.App.Ui.ViewModels.ConsoleCommand;
using Zenterel.App.Ui.ViewModels.LogDialog;
using Zenterel.App.Ui.ViewModels.Options;
using Zenterel.App.Ui.ViewModels.Update;
using Zenterel.App.Ui.Views;
using Zenterel.App.Ui.Views.About;
using Zenterel.App.Ui.Views.ConsoleCommand;
using Zenterel.App.Ui.Views.LogDialog;
using Zenterel.App.Ui.Views.Options;
using Zenterel.App.Ui.Views.Update;
using Zenterel.Engine.Config;
using Zenterel.Models.Config;

using Zenterel.App.Ui.Services.Update;

namespace Zenterel.App.Ui.ViewModels.MainWindow;

/// <summary>
/// Command bodies of the main window's menus and the dialogs they open.
/// </summary>
public sealed partial class MainWindowViewModel
{
  /// <summary>Shows an update check's outcome in the status bar; <paramref name="quiet"/> shows only a newer version.</summary>
  internal void ShowUpdateCheckResult(UpdateCheckResult result, bool quiet)
  {
    // A quiet check stays silent when the newer version is the one the user chose to skip. A
    // non-quiet check still reports that version.
    if (result is UpdateCheckResult.Available skipped && quiet && skipped.RemoteVersion == ConfigStore.Update.SkippedVersion)
      return;
    // A newer version is always reported. The other outcomes reach the status bar only when the
    // check is not quiet, and any unmatched result counts as a failure.
    if (result is UpdateCheckResult.Available available)
      StatusHint = StyledTextDisplay.FromRuns(new StyledTextRun($"Zenterel {available.RemoteVersion} is available."));
    else if (!quiet)
      StatusHint = result switch
      {
        UpdateCheckResult.UpToDate => StyledTextDisplay.FromRuns(new StyledTextRun("Zenterel is up to date.")),
        UpdateCheckResult.StoreManaged => StyledTextDisplay.FromRuns(new StyledTextRun("Updates come from the Microsoft Store.")),
        _ => StatusBarText.Warning("The update check failed."),
      };
  }

  private async Task _OpenFilesAsync()
  {
    // Needs a desktop lifetime with a main window, because the picker belongs to that window.
    if (Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime { MainWindow: { } window })
      return;
    var files = await window.StorageProvider.OpenFilePickerAsync(
      new FilePickerOpenOptions { Title = "Add Files", AllowMultiple = true }).ConfigureAwait(true);
    // TryGetLocalPath gives null for items without a local path, and OfType<string> drops those
    // nulls.
    var paths = files.Select(file => file.TryGetLocalPath()).OfType<string>().ToList();
    if (paths.Count > 0)
      await RenameListViewModel.AddPathsAsync(paths).ConfigureAwait(true);
  }

  /// <summary>Help ▸ Check for Updates: the status bar says the outcome; a newer version opens the update dialog
  /// (Skip remembers that version), a Store install the Store dialog.</summary>
  private async Task _CheckForUpdatesAsync()
  {
    // The status bar always shows the outcome. The dialogs below also need an owner window.
    var result = await UpdateChecker.CheckAsync().ConfigureAwait(true);
    ShowUpdateCheckResult(result, quiet: false);
    if (_Owner() is not { } owner)
      return;
    if (result is UpdateCheckResult.Available available)
    {
      var dialog = new UpdateAvailableDialog(new UpdateAvailableDialogViewModel(available.Bucket, AboutDialogViewModel.CurrentVersion, available.RemoteVersion));
      // Closing the dialog without choosing gives null rather than Skip, so nothing is remembered.
      if (await dialog.ShowDialog<UpdateAvailableDialogResult?>(owner).ConfigureAwait(true) == UpdateAvailableDialogResult.Skip)
      {
        // Stored so that later quiet checks ignore this version, and saved at once.
        ConfigStore.Update.SkippedVersion = available.RemoteVersion;
        SaveConfig();
      }
    }
    else if (result is UpdateCheckResult.StoreManaged)
    {
      await new UpdateStoreManagedDialog(new UpdateStoreManagedDialogViewModel()).ShowDialog(owner).ConfigureAwait(true);
    }
  }

  /// <summary>
  /// Only I/O and access errors are caught and shown as a warning; any other exception reaches the
  /// caller.
  /// </summary>
  internal void SaveConfig()
  {
    try
    {
      ConfigStore.Save();
    }
    catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
    {
      StatusHint = StatusBarText.Warning("The settings could not be saved: " + ex.Message);
    }
  }

  /// <summary>Settings ▸ Copy Portable Settings: the settings folder (config, presets, rename log) copied into the
  /// "portable" folder beside the program, which the next start then uses.</summary>
  private void _CopyPortableSettings()
  {
    // Copying onto the portable folder itself is refused.
    if (EngineDataPaths.IsPortable)
    {
      StatusHint = StatusBarText.Warning("The settings are already portable (" + EngineDataPaths.PortableRoot + ").");
      return;
    }

    try
    {
      // Saved first, so that the copied config holds the current in-memory settings.
      ConfigStore.Save();
      string source = EngineDataPaths.Root();
      // Every file under the settings root, including subfolders.
      foreach (string file in Directory.EnumerateFiles(source, "*", SearchOption.AllDirectories))
      {
        // The relative path keeps the folder layout: source/presets/a.json becomes
        // PortableRoot/presets/a.json.
        string target = Path.Combine(EngineDataPaths.PortableRoot, Path.GetRelativePath(source, file));
        // Creates the missing subfolders. Files already in the portable folder are overwritten.
        Directory.CreateDirectory(Path.GetDirectoryName(target)!);
        File.Copy(file, target, overwrite: true);
      }

      StatusHint = StyledTextDisplay.FromRuns(new StyledTextRun("Settings copied to " + EngineDataPaths.PortableRoot + "; the next start uses them."));
    }
    catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
    {
      StatusHint = StatusBarText.Warning("The settings could not be copied: " + ex.Message);
    }
  }

  private void _ShowPresets()
  {
    // Fire-and-forget: the task is discarded and the method returns while the dialog is still
    // open.
    if (_Owner() is { } owner)
      _ = new Views.Presets.PresetsDialog(FilterChainViewModel).ShowDialog(owner);
  }

  private void _OpenFilterWiki() => _OpenUrl(ProductUrls.FilterWiki);

  /// <summary>Help ▸ Tips: a few short tips about the program's features.</summary>
  private void _ShowTips()
  {
    if (_Owner() is { } owner)
      _ = new OkMessageDialog("Tips", TipsText).ShowDialog(owner);
  }

  /// <summary>
  /// The Help ▸ Tips text, one bullet per line.
  /// </summary>
  internal const string TipsText =
    "• Add files with File ▸ Add Files…, or pick them in the File List and use Add selected / Add all.\n"
    + "• Drag a filter from the Filter Palette into the Filter Chain (or Filters ▸ Add Selected Filter); drag steps to reorder them.\n"
    + "• The New Name column previews every change before anything is renamed.\n"
    + "• GO renames the files as previewed; Rename Log can undo a rename later.\n"
    + "• Filters ▸ Presets… saves a Filter Chain under a name and loads it again; Import Samples adds ready-made ones.";

  /// <summary>The main window, owner of the dialogs (none without a desktop lifetime).</summary>
  internal Func<Window?> DialogOwner { get; set; } =
    () => (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;

  /// <summary>
  /// Every dialog owner goes through the settable DialogOwner, so replacing that delegate changes
  /// the owner of every dialog here.
  /// </summary>
  private Window? _Owner() => DialogOwner();

  private async Task _ShowAboutAsync()
  {
    if (_Owner() is not { } owner)
      return;
    // The About dialog's unlock action starts ShowUnlockProAsync without awaiting it.
    var about = new AboutDialog(new AboutDialogViewModel(LicenseService.Entitlement, () => _ = ShowUnlockProAsync()));
    await about.ShowDialog(owner).ConfigureAwait(true);
  }

  /// <summary>Unlock Pro / License Information (also the Rename List's "Unlock Pro" after the Free GO cap).</summary>
  public async Task ShowUnlockProAsync()
  {
    if (_Owner() is not { } owner)
      return;
    // Clear confirmation and the licence file picker are both shown on the same owner window.
    var viewModel = new UnlockProDialogViewModel(LicenseService, FileShellOpener.CreateDefault(), new DesktopTextClipboard(),
      confirmClearAsync: (title, message) => new ConfirmDialog(title, message, "Clear").ShowDialog<bool>(owner),
      pickLicenseFileAsync: () => _PickLicenseFileAsync(owner));
    await new UnlockProDialog(viewModel).ShowDialog(owner).ConfigureAwait(true);
    // Runs after the dialog closes, because unlocking or clearing there can change the
    // entitlement.
    RefreshLicenseState();
  }

  /// <summary>Settings ▸ Options: OK saves every option to the settings file.</summary>
  public IAsyncRelayCommand ShowOptionsCommand => _showOptionsCommand ??= new AsyncRelayCommand(_ShowOptionsAsync);

  /// <summary>
  /// Created lazily on the first read of ShowOptionsCommand and reused afterwards.
  /// </summary>
  private IAsyncRelayCommand? _showOptionsCommand;

  private async Task _ShowOptionsAsync()
  {
    if (_Owner() is not { } owner)
      return;
    var viewModel = new OptionsDialogViewModel();
    // Only an explicit true (OK) applies the options; false or null from cancel or close leaves
    // everything unchanged.
    if (await new OptionsDialog(viewModel).ShowDialog<bool?>(owner).ConfigureAwait(true) != true)
      return;
    try
    {
      // Apply writes the settings file, so I/O and access errors surface here.
      viewModel.Apply();
      StatusHint = StyledTextDisplay.FromRuns(new StyledTextRun("Options saved."));
    }
    catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
    {
      StatusHint = StatusBarText.Warning("The options could not be saved: " + ex.Message);
    }
  }

  /// <summary>File ▸ Rename Log: the logged runs, their details, erase, and Prepare Undo (the run's undo into the Rename List, the chain cleared).</summary>
  public IAsyncRelayCommand ShowRenameLogCommand => _showRenameLogCommand ??= new AsyncRelayCommand(_ShowRenameLogAsync);

  private IAsyncRelayCommand? _showRenameLogCommand;

  private async Task _ShowRenameLogAsync()
  {
    if (_Owner() is not { } owner)
      return;
    // The confirmation callback asks through ConfirmDialog with the UndoRename kind and a "Prepare
    // Undo" button.
    var viewModel = new RenameLogDialogViewModel(RenameListViewModel.Log,
      (title, message) => ConfirmDialog.AskAsync(owner, ConfirmationKind.UndoRename, title, message, "Prepare Undo"));
    await new RenameLogDialog(viewModel).ShowDialog(owner).ConfigureAwait(true);
    // A null PreparedUndo means the dialog closed without a prepared undo, and nothing changes.
    if (viewModel.PreparedUndo is not { } undo)
      return;
    // Removes every step: with 3 steps the indices are [0, 1, 2]. This happens before the undo
    // session is loaded into the Rename List.
    FilterChainViewModel.RemoveStepsAtIndices([.. Enumerable.Range(0, FilterChainViewModel.Steps.Count)]);
    // The emptied chain no longer counts as a loaded preset.
    FilterChainViewModel.LastLoaded = null;
    RenameListViewModel.LoadUndoSession(undo);
  }

  private static async Task<string?> _PickLicenseFileAsync(Window owner)
  {
    var files = await owner.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
    {
      Title = "Open License File",
      FileTypeFilter = [new FilePickerFileType("License files") { Patterns = ["*.txt", "*.license"] }, FilePickerFileTypes.All],
    }).ConfigureAwait(true);
    // Only the first picked file is used; with no pick, or no local path, the result is null.
    return files.Count > 0 ? files[0].TryGetLocalPath() : null;
  }

  private void _OpenUrl(string url)
  {
    try
    {
      // With reportFailures set, a failure to open the URL can throw, and the exception message
      // becomes a status bar warning.
      FileShellOpener.CreateDefault(reportFailures: true).OpenWithDefaultApp(url);
    }
    catch (Exception ex)
    {
      StatusHint = StatusBarText.Warning(ex.Message);
    }
  }

  private void _OpenWebSite() => _OpenUrl(ProductUrls.WebSite);

  /// <summary>File ▸ Generate Rename Script: the Rename List's previewed renames as a script (a POSIX shell script
  /// with mv lines; a .cmd with move lines on Windows) saved where the user picks; nothing is renamed.</summary>
  private async Task _GenerateRenameScriptAsync()
  {
    // Skips items with a preview error and items whose path would not change.
    var renames = RenameListViewModel.List.Items
      .Where(item => item.Status != Zenterel.Models.Rename.RenameStatus.PreviewError && item.Original.FullPath != item.Preview.FullPath)
      .Select(item => (From: item.Original.FullPath, To: item.Preview.FullPath)).ToList();
    if (renames.Count == 0)
    {
      StatusHint = StatusBarText.Warning("The Rename List has no previewed renames.");
      return;
    }

    // The same commit check as a rename of this many files. When it refuses, or there is no owner,
    // the script is not written.
    if (!await RenameListViewModel.IsCommitAllowedAsync(renames.Count).ConfigureAwait(true) || _Owner() is not { } owner)
      return;
    bool windows = OperatingSystem.IsWindows();
    var file = await owner.StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
    {
      Title = "Generate Rename Script",
      SuggestedFileName = windows ? "rename.cmd" : "rename.sh",
    }).ConfigureAwait(true);
    // A cancelled save picker, or a file without a local path, ends the command.
    if (file?.TryGetLocalPath() is not { } path)
      return;
    // WriteAllLines replaces any existing file at that path.
    File.WriteAllLines(path, BuildRenameScript(renames, windows));
    StatusHint = StyledTextDisplay.FromRuns(new StyledTextRun($"Rename script with {renames.Count} rename(s) saved to {path}."));
  }

  /// <summary>
  /// A lazy iterator: a header line, then one move line per rename in list order.
  /// </summary>
  internal static IEnumerable<string> BuildRenameScript(IReadOnlyList<(string From, string To)> renames, bool windows)
  {
    // POSIX single-quoting. An embedded quote closes the string, adds an escaped quote and reopens
    // it, so it's becomes 'it'\''s'.
    static string Sh(string path) => "'" + path.Replace("'", "'\\''", StringComparison.Ordinal) + "'";
    // Double-quoted for cmd, with % doubled so it is not read as a variable: 100% becomes "100%%".
    static string Cmd(string path) => "\"" + path.Replace("%", "%%", StringComparison.Ordinal) + "\"";
    // mv -n refuses to overwrite and -- stops option parsing for names that start with -. move /-Y
    // asks before it overwrites.
    yield return windows ? "@echo off" : "#!/bin/sh";
    foreach (var (from, to) in renames)
      yield return windows ? $"move /-Y {Cmd(from)} {Cmd(to)}" : $"mv -n -- {Sh(from)} {Sh(to)}";
  }

  /// <summary>File ▸ Command Line: the mfrc command for a preset and the picked sources, copied to the clipboard.</summary>
  private void _ShowConsoleCommand() => _ = ShowConsoleCommandAsync();

  /// <summary>
  /// The dialog starts from a capture of the current Filter Chain and File List. The pickers and
  /// the save action are delegates bound to the owner window.
  /// </summary>
  internal async Task ShowConsoleCommandAsync()
  {
    if (_Owner() is not { } owner)
      return;
    var viewModel = new ConsoleCommandDialogViewModel(ConsoleCommandDialogViewModel.Capture(FilterChainViewModel, FileListViewModel))
    {
      PickFolderAsync = async () =>
      {
        // Only the first picked folder is used, or null when there is none.
        var folders = await owner.StorageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions { Title = "Add Folder" }).ConfigureAwait(true);
        return folders.Count > 0 ? folders[0].TryGetLocalPath() : null;
      },
      PickFilesAsync = async () =>
      {
        // As in Add Files, picked items without a local path are dropped.
        var files = await owner.StorageProvider.OpenFilePickerAsync(
          new FilePickerOpenOptions { Title = "Add Files", AllowMultiple = true }).ConfigureAwait(true);
        return files.Select(file => file.TryGetLocalPath()).OfType<string>().ToList();
      },
    };
    viewModel.SaveCurrentChainAsync = async () =>
    {
      // Suggests the name of the last loaded preset, or an empty name.
      var name = await new TextInputDialog("Save Preset", "Save the current Filter Chain as the preset named:", FilterChainViewModel.LastLoaded?.Name ?? "")
        .ShowDialog<string?>(owner).ConfigureAwait(true);
      // Null means the name dialog was cancelled; no preset is written.
      if (name is null)
        return null;
      // Upserts the current chain under the given name and saves the preset library. The result
      // carries that name, the names of all presets and the saved chain.
      var chain = FilterChainViewModel.ToChain();
      PresetManager.Upsert(new Zenterel.Models.Filters.FilterPreset(name, chain));
      PresetManager.SavePresets();
      return new ConsoleCommandSaveResult(name, [.. PresetManager.Presets.Select(preset => preset.Name)], chain);
    };
    await new ConsoleCommandDialog(viewModel).ShowDialog(owner).ConfigureAwait(true);
  }

  /// <summary>Settings ▸ Reset Configuration: after a confirmation every setting goes back to its default and is saved.</summary>
  private void _ResetConfiguration() => _ = ResetConfigurationAsync();

  internal async Task ResetConfigurationAsync()
  {
    // Without an owner, or when the user does not confirm, nothing is reset.
    if (_Owner() is not { } owner
        || !await new ConfirmDialog("Reset Configuration", "Put every setting back to its default? Presets and rename logs are kept.", "Reset")
          .ShowDialog<bool>(owner).ConfigureAwait(true))
      return;
    // SaveConfig reports a failed save as a warning, and the success hint then replaces it.
    ConfigStore.Reset();
    SaveConfig();
    StatusHint = StyledTextDisplay.FromRuns(new StyledTextRun("The settings are back to their defaults."));
  }
}
