/*
 * Builds the desktop shell once Avalonia has initialized. It loads XAML resources, fonts and
 * dialog icons, then assembles the main window from configuration, command-line arguments and
 * services. A command-line parsing error or a log-level warning becomes a status-bar hint posted
 * to the UI thread, and seed or browse requests are applied through a later UI-thread post. When
 * Program has set a ready handler, it runs once after the window first opens, and the application
 * then shuts down with an exit code that reflects whether the handler succeeded.
 */
using System;

using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Threading;

using Zenterel.App.Ui.Services.Session;
using Zenterel.App.Ui.Services.Update;
using Zenterel.App.Ui.ViewModels;
using Zenterel.App.Ui.ViewModels.MainWindow;
using Zenterel.App.Ui.Views.Controls;
using Zenterel.App.Ui.Views.FileList;
using Zenterel.App.Ui.Views.GridColumnSizing;
using Zenterel.App.Ui.Views.MainWindow;
using Zenterel.Engine.Presets;
using Zenterel.Metadata.GeoNames;

using Serilog;

namespace Zenterel.App.Ui;

/// <summary>Avalonia application: theme, classic desktop shell, Inter typography.</summary>
public class App : Application
{
  /// <summary>Persisted/default folder for the file list pane and startup args (before first scan settles).</summary>
  private static string? _RememberedFileListFolder() =>
    Engine.Config.ConfigStore.Options.RememberLastFolder
      ? Engine.Config.ConfigStore.FileList?.LastOpenedDirectory
      : null;

  private static IUpdateChecker _CreateUpdateChecker() => new UpdateChecker();

  public override void Initialize()
  {
    AvaloniaXamlLoader.Load(this);
    AppChromeFonts.AddResources(Resources);
    FileListIconTemplates.AddDialogIconsTo(Resources);
  }

  public override void OnFrameworkInitializationCompleted()
  {
    ToolTipHintClass.Register();
    UiScale.Register();

    // Only the classic desktop lifetime gets a main window; under any other lifetime, framework
    // setup completes without one.
    if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
    {
      // A null Args becomes an empty array, which makes argument parsing return the empty startup
      // args without calling the parser.
      var mainWindow = CreateMainWindow(desktop.Args ?? []);
      desktop.MainWindow = mainWindow;
      // The Opened subscription is made here, before the lifetime shows the window, so the first
      // Opened event reaches the ready handler.
      _ScheduleMainWindowReadyHandler(mainWindow);
    }

    base.OnFrameworkInitializationCompleted();
  }

  /// <summary>The start-up chain: the main window with its view model, its saved layout and the command line's requests (posted).</summary>
  internal static Views.MainWindow.MainWindow CreateMainWindow(string[] cliArgs)
  {
      // The log-level warning is collected now so it can be shown in the status bar after the
      // window exists.
      var softLevelWarning = UiLogLevelArgs.TakeSoftWarning();
      var (startupArgs, parseWarning) = _TryParseStartupArgs(cliArgs);
      // A folder given on the command line wins; otherwise the remembered folder is used, which is
      // null when RememberLastFolder is off.
      var seedFolder = startupArgs.InitialFolder ?? _RememberedFileListFolder();
      var licenseService = Services.License.LicenseServiceFactory.CreateForProduction();
      var options = Engine.Config.ConfigStore.Options;
      // The GeoNames language is a static setting, assigned from options before the client is
      // created with the configured base URL and username.
      GeoNamesClient.ConfiguredLanguage = options.GeoNamesLanguage;
      var geoNamesClient = new GeoNamesClient(options.GeoNamesBaseUrl, options.GeoNamesUsername);
      var mainWindowViewModel = new MainWindowViewModel(
        licenseService,
        seedFolder,
        defaults: Engine.Presets.FilterDefaultsStore.FromConfigStore(),
        presetManager: PresetManager.OpenDefault(),
        geoNamesClient: geoNamesClient,
        updateChecker: _CreateUpdateChecker());
      // Any command-line intent suppresses this launch's migration offer, while the offer and the
      // update check otherwise run when the window opens.
      var mainWindow = new Views.MainWindow.MainWindow
      {
        DataContext = mainWindowViewModel,
        RunMigrationOfferOnOpened = true,
        RunStartupUpdateCheckOnOpened = true,
        SkipMigrationOfferThisLaunch = startupArgs.HasAnyIntent,
      };

      // The saved layout, including the pane grids, is restored before the window is returned and
      // shown.
      UiSessionPersistence.TryRestore(mainWindow, mainWindow.GetPaneGrids());

      // Startup requests are posted to the UI thread rather than applied here, so they run after
      // this method has returned the window.
      _ScheduleStartupArgsApply(mainWindowViewModel, startupArgs, parseWarning, softLevelWarning);
      return mainWindow;
  }

  private static void _ScheduleMainWindowReadyHandler(Views.MainWindow.MainWindow mainWindow)
  {
    // A null handler is the normal interactive launch, where nothing extra is hooked.
    var handler = Program.MainWindowReadyHandler;
    if (handler is null)
    {
      return;
    }

    void OnOpened(object? sender, EventArgs e)
    {
      // Unsubscribing limits the handler to the first Opened event.
      mainWindow.Opened -= OnOpened;
      // The returned task is discarded because the run method catches its own exceptions and ends
      // the application itself.
      Dispatcher.UIThread.Post(() => { _ = _RunMainWindowReadyHandlerAsync(mainWindow, handler); });
    }

    mainWindow.Opened += OnOpened;
  }

  private static async Task _RunMainWindowReadyHandlerAsync(Views.MainWindow.MainWindow mainWindow,
                                                            Func<Views.MainWindow.MainWindow, Task> handler)
  {
    // The exit code stays 0 on success and becomes 1 if the delay or the handler throws.
    var exitCode = 0;
    try
    {
      // ConfigureAwait(true) keeps the handler and the shutdown that follows on the UI thread
      // after the fixed 800 ms pause.
      await Task.Delay(800).ConfigureAwait(true);
      await handler(mainWindow).ConfigureAwait(true);
    }
    catch (Exception ex)
    {
      exitCode = 1;
      Console.Error.WriteLine("MainWindowReadyHandler failed: " + ex);
      Log.Error(ex, "MainWindowReadyHandler failed.");
    }

    // Shutdown happens whether the handler succeeded or failed, so a ready-handler launch ends
    // with its exit code.
    if (Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime)
    {
      lifetime.Shutdown(exitCode);
    }
  }

  private static (UiStartupArgs Args, string? ErrorMessage) _TryParseStartupArgs(string[] args)
  {
    if (args.Length == 0)
    {
      return (UiStartupArgs.Empty, null);
    }

    try
    {
      return (UiStartupArgsParser.Parse(args), null);
    }
    catch (Zenterel.Models.UserException ex)
    {
      // Only UserException is handled: startup continues with empty args, and its message becomes
      // the status warning; other exceptions propagate.
      Log.Warning(ex, "Desktop startup arguments could not be parsed.");
      return (UiStartupArgs.Empty, ex.Message);
    }
  }

  private static void _ScheduleStartupArgsApply(MainWindowViewModel mainWindowViewModel,
                                                UiStartupArgs startupArgs,
                                                string? parseWarning,
                                                string? logLevelWarning)
  {
    // A parse warning takes precedence: it is posted alone, so any log-level warning is dropped,
    // and nothing is seeded or browsed.
    if (parseWarning is not null)
    {
      Dispatcher.UIThread.Post(
        () => { mainWindowViewModel.StatusHint = StatusBarText.Warning(parseWarning); });
      return;
    }

    if (logLevelWarning is not null)
    {
      Dispatcher.UIThread.Post(
        () => { mainWindowViewModel.StatusHint = StatusBarText.Warning(logLevelWarning); });
    }

    // Without a seed or browse intent, the applier has nothing to do.
    if (!startupArgs.HasSeedOrBrowseIntent)
    {
      return;
    }

    // Posted after the warning, so the applier runs once the log-level hint has been set.
    Dispatcher.UIThread.Post(
      () => { UiStartupArgsApplier.ApplyAsync(mainWindowViewModel, startupArgs); });
  }
}
