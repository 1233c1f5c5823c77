/*
 * Avalonia user control whose code only loads its markup-defined layout.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Misc;

public partial class StripParenthesesFilterEditorView : UserControl
{
  /// <summary>
  /// Builds the controls declared in the paired axaml markup.
  /// </summary>
  public StripParenthesesFilterEditorView() => InitializeComponent();
}
