using System.Globalization;

namespace Zenterel.Utils;

/// <summary>Dates shown to the user in the current culture's short date pattern.</summary>
public static class CultureDateDisplay
{
  public static string FormatDate(DateOnly date) => date.ToString("d", CultureInfo.CurrentCulture);
}
