/*
 * Scans command-line arguments for "--config" and returns its trimmed value, or null when the flag
 * is absent; if the flag repeats, the last value wins.
 */
using Zenterel.Models;

namespace Zenterel.App.Ui;

internal static class UiConfigPathArgs {

  internal static string? Resolve(string[] args) {
    string? configPath = null;
    for (var index = 0; index < args.Length; index++) {
      if (args[index] != "--config") continue;
      var valueIndex = index + 1;
      if (valueIndex >= args.Length
          || args[valueIndex].StartsWith('-'))
        throw new UserException("Missing value for --config.");
      // Steps past the consumed value so it is not rescanned as a flag.
      index = valueIndex;
      configPath = args[index].Trim();
      if (configPath.Length == 0)
        throw new UserException("Missing value for --config.");
    }
    return configPath;
  }
}
