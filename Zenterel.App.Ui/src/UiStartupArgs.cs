namespace Zenterel.App.Ui;

/// <summary>
/// What the command line asks the desktop app to do: a folder for the File List to open and
/// paths to add to the Rename List (from <c>--file-list</c> or given directly).
/// </summary>
internal sealed record UiStartupArgs(string? InitialFolder, IReadOnlyList<string> SeedPaths, bool HasFileList)
{
  internal static UiStartupArgs Empty { get; } = new(null, [], false);

  /// <summary>Any request from the command line (even an empty file list) suppresses the migration offer.</summary>
  internal bool HasAnyIntent => InitialFolder is not null || SeedPaths.Count > 0 || HasFileList;

  /// <summary>True when there is a folder to show or paths to add.</summary>
  internal bool HasSeedOrBrowseIntent => InitialFolder is not null || SeedPaths.Count > 0;
}
