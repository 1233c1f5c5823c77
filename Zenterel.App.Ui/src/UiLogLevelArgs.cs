using Serilog.Events;

namespace Zenterel.App.Ui;

/// <summary>
/// Reads <c>--log-level &lt;level&gt;</c> (verbose, debug, information/info, warning/warn, error,
/// fatal) from the command line. A bad value does not stop the app: it logs at Information and the
/// warning waits for the status bar.
/// </summary>
internal static class UiLogLevelArgs
{
  internal const string OptionName = "--log-level";

  private static string? _softWarning;

  internal static LogEventLevel ResolveAndRememberWarning(string[] args)
  {
    _softWarning = null;
    var level = LogEventLevel.Information;
    for (var index = 0; index < args.Length; index++)
    {
      if (args[index] != OptionName)
        continue;
      var value = index + 1 < args.Length ? args[++index] : null;
      if (TryParse(value, out var parsed))
        level = parsed;
      else
        _softWarning = $"Unknown log level '{value}' for {OptionName}; using Information.";
    }

    return level;
  }

  /// <summary>Returns the warning of the last resolve once, then forgets it.</summary>
  internal static string? TakeSoftWarning()
  {
    var warning = _softWarning;
    _softWarning = null;
    return warning;
  }

  private static bool TryParse(string? value, out LogEventLevel level)
  {
    switch (value?.Trim().ToLowerInvariant())
    {
      case "verbose" or "trace": level = LogEventLevel.Verbose; return true;
      case "debug": level = LogEventLevel.Debug; return true;
      case "information" or "info": level = LogEventLevel.Information; return true;
      case "warning" or "warn": level = LogEventLevel.Warning; return true;
      case "error": level = LogEventLevel.Error; return true;
      case "fatal": level = LogEventLevel.Fatal; return true;
      default: level = LogEventLevel.Information; return false;
    }
  }
}
