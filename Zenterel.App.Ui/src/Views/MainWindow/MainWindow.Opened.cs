using Serilog;

using Zenterel.App.Ui.Services.Update;
using Zenterel.App.Ui.ViewModels.MainWindow;
using Zenterel.Engine.Config;

namespace Zenterel.App.Ui.Views.MainWindow;

/// <summary>What the main window does once it is open: the previous-version import offer, then the start-up update check.</summary>
public partial class MainWindow
{
  partial void _RunOpenedOffers() => _ = _RunOpenedOffersAsync();

  private async Task _RunOpenedOffersAsync()
  {
    if (DataContext is not MainWindowViewModel viewModel)
      return;
    try
    {
      await _OfferPreviousVersionImportAsync(viewModel).ConfigureAwait(true);

      // Quiet unless a newer version is found; the update dialogs are in MainWindow.OpenedDialogs.cs.
      if (RunStartupUpdateCheckOnOpened && ConfigStore.Update.AutoCheck)
        viewModel.ShowUpdateCheckResult(await viewModel.UpdateChecker.CheckAsync().ConfigureAwait(true), quiet: true);
    }
    catch (Exception ex)
    {
      Log.Warning(ex, "The start-up offers of the main window failed.");
    }
  }
}
