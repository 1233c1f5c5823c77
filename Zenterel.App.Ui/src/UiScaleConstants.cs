namespace Zenterel.App.Ui;

/// <summary>The UI scale a new configuration starts with (UiScale normalises unknown values to it).</summary>
public static class UiScaleConstants
{
  public const int DefaultPercent = 100;
}
