using Serilog;

using Zenterel.App.Ui.Services.Update;
using Zenterel.App.Ui.ViewModels.MainWindow;
using Zenterel.App.Ui.ViewModels.Migration;
using Zenterel.App.Ui.ViewModels.Update;
using Zenterel.App.Ui.Views.Migration;
using Zenterel.App.Ui.Views.Update;
using Zenterel.Engine.Config;
using Zenterel.Engine.Migration;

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
      if (RunMigrationOfferOnOpened && !SkipMigrationOfferThisLaunch
          && Zenterel7UserDataProbe.Probe() is { HasPresets: true } probe)
      {
        var offer = new ImportZenterel7MigrationDialogViewModel(probe);
        if (await new ImportZenterel7MigrationDialog(offer).ShowDialog<bool?>(this).ConfigureAwait(true) == true)
          await new ImportZenterel7ResultDialog(offer.Import(viewModel.PresetManager)).ShowDialog(this).ConfigureAwait(true);
      }

      if (RunStartupUpdateCheckOnOpened && ConfigStore.Options.CheckForUpdatesAutomatically)
      {
        switch (await viewModel.UpdateChecker.CheckAsync().ConfigureAwait(true))
        {
          case UpdateCheckResult.Available available:
            await new UpdateAvailableDialog(new UpdateAvailableDialogViewModel(available)).ShowDialog(this).ConfigureAwait(true);
            break;
          case UpdateCheckResult.StoreManaged:
            await new UpdateStoreManagedDialog(new UpdateStoreManagedDialogViewModel()).ShowDialog(this).ConfigureAwait(true);
            break;
        }
      }
    }
    catch (Exception ex)
    {
      Log.Warning(ex, "The start-up offers of the main window failed.");
    }
  }
}
