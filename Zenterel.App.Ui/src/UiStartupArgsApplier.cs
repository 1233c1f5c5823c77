using Serilog;

using Zenterel.App.Ui.Diagnostics;
using Zenterel.App.Ui.ViewModels;
using Zenterel.App.Ui.ViewModels.MainWindow;

namespace Zenterel.App.Ui;

/// <summary>
/// Carries out the command line's requests once the main window is up: the File List shows the
/// folder, and the seed paths (e.g. from the Explorer verb's <c>--file-list</c>) go into the
/// Rename List. Failures are logged and shown in the status bar (App does not await this).
/// </summary>
internal static class UiStartupArgsApplier
{
  internal static async Task ApplyAsync(MainWindowViewModel mainWindowViewModel, UiStartupArgs args)
  {
    try
    {
      if (args.InitialFolder is not null)
        mainWindowViewModel.FileListViewModel.NavigateCommand.Execute(args.InitialFolder);
      if (args.SeedPaths.Count > 0)
        await mainWindowViewModel.RenameListViewModel.AddPathsAsync(args.SeedPaths).ConfigureAwait(true);
    }
    catch (Exception ex)
    {
      Log.Error(ex, "Applying the start-up arguments failed.");
      UiCrashHandler.Report(ex);
      mainWindowViewModel.StatusHint = StatusBarText.Warning("Start-up arguments could not be applied: " + ex.Message);
    }
  }
}
