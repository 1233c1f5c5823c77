namespace Zenterel.App.Ui.ViewModels;

/// <summary>Status-bar hints built as styled text.</summary>
public static class StatusBarText
{
  /// <summary>A warning shown in the status bar in the error colour.</summary>
  public static StyledTextDisplay Warning(string message) =>
    StyledTextDisplay.FromRuns(new StyledTextRun(message) { ForegroundResourceKey = "AppChromeErrorForegroundBrush" });
}
