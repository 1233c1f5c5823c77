using System.Text;

using Serilog;

using Zenterel.Models;

namespace Zenterel.App.Ui;

/// <summary>
/// Parses the desktop command line: <c>[folder | file ...] [--file-list &lt;file&gt;]</c>. The options
/// that Program reads itself (<c>--config</c>, <c>--log-level</c>) are skipped with their values.
/// A bad argument throws <see cref="UserException"/>; App shows it in the status bar and goes on.
/// </summary>
internal static class UiStartupArgsParser
{
  internal const string FileListOption = "--file-list";

  private static readonly string[] _OptionsWithValueReadElsewhere = ["--config", UiLogLevelArgs.OptionName];

  internal static UiStartupArgs Parse(string[] args)
  {
    string? initialFolder = null;
    var seedPaths = new List<string>();
    var hasFileList = false;
    for (var index = 0; index < args.Length; index++)
    {
      var arg = args[index];
      if (_OptionsWithValueReadElsewhere.Contains(arg))
      {
        index++;
        continue;
      }

      if (arg == FileListOption)
      {
        if (index + 1 >= args.Length || args[index + 1].StartsWith('-'))
          throw new UserException($"Missing value for {FileListOption}.");
        hasFileList = true;
        seedPaths.AddRange(ReadFileList(args[++index]));
        continue;
      }

      if (arg.StartsWith('-'))
        throw new UserException($"Unknown start-up argument: {arg}");

      var path = Path.GetFullPath(arg);
      if (Directory.Exists(path))
        initialFolder = path;
      else if (File.Exists(path))
        seedPaths.Add(path);
      else
        throw new UserException($"Start-up path not found: {arg}");
    }

    return new UiStartupArgs(initialFolder, seedPaths, hasFileList);
  }

  /// <summary>
  /// Reads a list written by the Explorer helper (UTF-8, one path per line) and deletes it, since
  /// the helper leaves that to the app once it has started. Blank lines are skipped; paths that no
  /// longer exist are left out and logged.
  /// </summary>
  internal static IReadOnlyList<string> ReadFileList(string listFile)
  {
    string[] lines;
    try
    {
      lines = File.ReadAllLines(listFile, Encoding.UTF8);
    }
    catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or ArgumentException or NotSupportedException)
    {
      throw new UserException($"Cannot read the file list '{listFile}': {ex.Message}");
    }

    try
    {
      File.Delete(listFile);
    }
    catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
    {
      Log.Warning(ex, "Could not delete the file list {ListFile}.", listFile);
    }

    var paths = new List<string>();
    foreach (var line in lines)
    {
      var path = line.Trim();
      if (path.Length == 0)
        continue;
      if (File.Exists(path) || Directory.Exists(path))
        paths.Add(Path.GetFullPath(path));
      else
        Log.Warning("File list entry not found, skipped: {Path}", path);
    }

    return paths;
  }
}
