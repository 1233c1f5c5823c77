/*
 * Sets up the comparison base for startswith tokens, with text and prefix as the option keys and
 * their defaults. It then relabels both fields and loads any given arguments.
 */
using CommunityToolkit.Mvvm.ComponentModel;


namespace Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;

internal sealed partial class StartsWithFormatTokenEditorViewModel
  : LogicCompareFormatTokenEditorViewModelBase {
  public StartsWithFormatTokenEditorViewModel(
    string args
  ) : base(
    "Starts With",
    "startswith",
    "text",
    "prefix",
    "<file-name>",
    "DSC"
  ) {
    LeftFieldLabel = "Text:";
    RightFieldLabel = "Prefix:";

    LoadCompareArgs(args);
  }
}
