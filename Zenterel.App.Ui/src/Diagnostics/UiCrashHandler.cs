using Avalonia.Threading;

using Serilog;

using Zenterel.Models;

namespace Zenterel.App.Ui.Diagnostics;

/// <summary>Reports failures of the desktop app: to the log and to standard error.</summary>
internal static class UiCrashHandler
{
  private static bool _processHandlersRegistered;

  /// <summary>Unhandled exceptions of any thread and unobserved task failures get reported.</summary>
  internal static void RegisterProcessHandlers()
  {
    if (_processHandlersRegistered)
      return;
    _processHandlersRegistered = true;
    AppDomain.CurrentDomain.UnhandledException += (_, e) =>
    {
      if (e.ExceptionObject is Exception ex)
        Report(ex);
    };
    TaskScheduler.UnobservedTaskException += (_, e) =>
    {
      Report(e.Exception);
      e.SetObserved();
    };
  }

  /// <summary>Exceptions escaping UI-thread work are reported; the dispatcher then goes on as Avalonia decides.</summary>
  internal static void RegisterDispatcherHandler() =>
    Dispatcher.UIThread.UnhandledException += (_, e) => Report(e.Exception);

  /// <summary>
  /// A <see cref="UserException"/> is a message for the user (no stack trace); anything else is a
  /// crash and is written with its stack trace.
  /// </summary>
  internal static void Report(Exception ex)
  {
    if (ex is UserException userException)
    {
      Log.Error("{Message}", userException.Message);
      Console.Error.WriteLine("zenterel: " + userException.Message);
      return;
    }

    Log.Fatal(ex, "Unhandled exception.");
    Console.Error.WriteLine("zenterel: unexpected error: " + ex);
  }
}
