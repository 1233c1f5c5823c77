using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform.Storage;

using Zenterel.App.Ui.Services.Update;

namespace Zenterel.App.Ui.ViewModels.MainWindow;

/// <summary>
/// Command bodies. Add Files and Check for Updates work here; the dialogs and actions of the others are
/// issue 16's (notes/dialogs.md), and until they land the command says so in the status bar.
/// </summary>
public sealed partial class MainWindowViewModel
{
  /// <summary>Shows an update check's outcome in the status bar; <paramref name="quiet"/> shows only a newer version.</summary>
  internal void ShowUpdateCheckResult(UpdateCheckResult result, bool quiet)
  {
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
    if (Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime { MainWindow: { } window })
      return;
    var files = await window.StorageProvider.OpenFilePickerAsync(
      new FilePickerOpenOptions { Title = "Add Files", AllowMultiple = true }).ConfigureAwait(true);
    var paths = files.Select(file => file.TryGetLocalPath()).OfType<string>().ToList();
    if (paths.Count > 0)
      await RenameListViewModel.AddPathsAsync(paths).ConfigureAwait(true);
  }

  private async Task _CheckForUpdatesAsync() =>
    ShowUpdateCheckResult(await UpdateChecker.CheckAsync().ConfigureAwait(true), quiet: false);

  private void _NotInThisBuild(string what) => StatusHint = StatusBarText.Warning(what + " is not in this build yet.");

  private void _CopyPortableSettings() => _NotInThisBuild("Copy Portable Settings");

  private void _ShowPresets() => _NotInThisBuild("The Presets dialog");

  private void _OpenFilterWiki() => _NotInThisBuild("The filter wiki");

  private void _ShowTips() => _NotInThisBuild("Tips");

  private void _ShowAbout() => _NotInThisBuild("The About dialog");

  private void _ShowUnlockPro() => _NotInThisBuild("The licence dialog");

  private void _OpenWebSite() => _NotInThisBuild("Opening the web site");

  private Task _GenerateRenameScriptAsync()
  {
    _NotInThisBuild("Generate Rename Script");
    return Task.CompletedTask;
  }

  private void _ShowConsoleCommand() => _NotInThisBuild("The Command Line dialog");

  private void _ResetConfiguration() => _NotInThisBuild("Reset Configuration");
}
