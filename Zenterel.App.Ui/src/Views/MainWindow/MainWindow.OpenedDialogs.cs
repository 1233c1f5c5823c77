// The previous-version import offer on Opened (MainWindow.Opened.cs calls it) and the update dialogs.
using Zenterel.App.Ui.Services.Update;
using Zenterel.App.Ui.ViewModels.MainWindow;
using Zenterel.App.Ui.ViewModels.Migration;
using Zenterel.App.Ui.ViewModels.Update;
using Zenterel.App.Ui.Views.Migration;
using Zenterel.App.Ui.Views.Update;
using Zenterel.Engine.Migration;

namespace Zenterel.App.Ui.Views.MainWindow;

public partial class MainWindow
{
  private async Task _OfferPreviousVersionImportAsync(MainWindowViewModel viewModel)
  {
    if (RunMigrationOfferOnOpened && !SkipMigrationOfferThisLaunch
        && Zenterel7UserDataProbe.Probe() is { HasPresets: true } probe)
    {
      var offer = new ImportZenterel7MigrationDialogViewModel(probe);
      if (await new ImportZenterel7MigrationDialog(offer).ShowDialog<bool?>(this).ConfigureAwait(true) == true)
        await new ImportZenterel7ResultDialog(offer.Import(viewModel.PresetManager)).ShowDialog(this).ConfigureAwait(true);
    }
  }

  private async Task _ShowUpdateDialogAsync(UpdateCheckResult result)
  {
    switch (result)
    {
      case UpdateCheckResult.Available available:
        await new UpdateAvailableDialog(new UpdateAvailableDialogViewModel(available.Bucket, ViewModels.About.AboutDialogViewModel.CurrentVersion, available.RemoteVersion)).ShowDialog(this).ConfigureAwait(true);
        break;
      case UpdateCheckResult.StoreManaged:
        await new UpdateStoreManagedDialog(new UpdateStoreManagedDialogViewModel()).ShowDialog(this).ConfigureAwait(true);
        break;
    }
  }
}
