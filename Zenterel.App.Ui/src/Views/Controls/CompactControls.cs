using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;

namespace Zenterel.App.Ui.Views.Controls;

/// <summary>A CheckBox with the Fluent look but without the 32 px minimum height, for dense dialogs.</summary>
public class CompactCheckBox : CheckBox
{
  protected override Type StyleKeyOverride => typeof(CheckBox);

  public CompactCheckBox() => MinHeight = 0;
}

/// <summary>A RadioButton without the 32 px minimum height.</summary>
public class CompactRadioButton : RadioButton
{
  protected override Type StyleKeyOverride => typeof(RadioButton);

  public CompactRadioButton() => MinHeight = 0;
}

/// <summary>A NumericUpDown with a smaller minimum height and no spinner buttons (which would fill the narrow widths the
/// views give it), for dense dialogs; the Up and Down keys still step the value.</summary>
public class CompactNumericUpDown : NumericUpDown
{
  protected override Type StyleKeyOverride => typeof(NumericUpDown);

  public CompactNumericUpDown()
  {
    MinHeight = 0;
    Padding = new Thickness(6, 2);
    ShowButtonSpinner = false;
    VerticalContentAlignment = VerticalAlignment.Center;
  }
}
