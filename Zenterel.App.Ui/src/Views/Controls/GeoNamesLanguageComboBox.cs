using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.Controls;

/// <summary>The GeoNames language box: suggestions from <c>ItemsSource</c>, any code typed into <c>Text</c>.</summary>
public class GeoNamesLanguageComboBox : AutoCompleteBox
{
  public GeoNamesLanguageComboBox()
  {
    MinimumPrefixLength = 0;
    FilterMode = AutoCompleteFilterMode.StartsWith;
  }

  protected override Type StyleKeyOverride => typeof(AutoCompleteBox);
}
