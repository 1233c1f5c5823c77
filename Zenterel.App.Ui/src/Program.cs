/*
 * Entry point that loads configuration, starts logging and runs the Avalonia desktop lifetime,
 * returning that lifetime's exit code. An optional ready handler is kept in a static property for
 * App to read during startup and is cleared when the run ends. Any exception escaping startup or
 * the run loop is reported and turns into exit code 1, and logging is shut down on every path out.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Logging;
using Avalonia.Win32;

using Zenterel.App.Ui.Diagnostics;
using Zenterel.App.Ui.Views.MainWindow;
using Zenterel.Engine.Config;
using Zenterel.Engine.Logging;

using Serilog;

namespace Zenterel.App.Ui;

/// <summary>Application entrypoint.</summary>
internal static class Program
{
  /// <summary>App/test hook for framework-ready startup work that can be awaited by headless launches.</summary>
  internal static Func<MainWindow, Task>? MainWindowReadyHandler { get; private set; }

  [STAThread]
  public static int Main(string[] args) => Run(args);

  internal static int Run(string[] args, Func<MainWindow, Task>? onMainWindowReady = null)
  {
    // Set before the app starts because App reads it when it wires the main window.
    MainWindowReadyHandler = onMainWindowReady;
    UiCrashHandler.RegisterProcessHandlers();

    try
    {
      var configPath = UiConfigPathArgs.Resolve(args);
      ConfigStore.Load(configPath);
      ConfigStore.EnsureDefaultFile(configPath);
      // Logging starts only after the configuration is loaded, since it takes its settings from
      // ConfigStore.Log.
      LogSession.Start(
        UiLogLevelArgs.ResolveAndRememberWarning(args),
        ConfigStore.Log,
        LogPaths.UiDefaultDirectoryPath);
      return BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
    }
    catch (Exception ex)
    {
      UiCrashHandler.Report(ex);
      return 1;
    }
    finally
    {
      // Cleared so that a later Run in the same process starts without the previous handler.
      MainWindowReadyHandler = null;
      LogSession.Shutdown();
    }
  }

  /// <summary>
  /// Popups are drawn as separate windows on Win32, and the dispatcher crash handler is registered
  /// once setup is done.
  /// </summary>
  public static AppBuilder BuildAvaloniaApp() =>
    AppBuilder.Configure<App>()
              .UsePlatformDetect()
              .With(new Win32PlatformOptions { OverlayPopups = false })
              .WithInterFont()
              .LogToTrace(LogEventLevel.Warning)
              .AfterSetup(_ => UiCrashHandler.RegisterDispatcherHandler());
}
