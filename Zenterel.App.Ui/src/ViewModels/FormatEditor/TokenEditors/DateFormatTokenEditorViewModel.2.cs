/*
 * Edits a date token's format string: the constructor keeps the trimmed arguments or falls back to
 * yyyy-MM-dd, and BuildInnerText emits the canonical name, a colon and that format.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;

internal sealed partial class DateFormatTokenEditorViewModel : FormatTokenEditorViewModelBase
{
  public DateFormatTokenEditorViewModel(string title, string canonicalName, string args)
    : base(title, canonicalName)
  {
    Format = string.IsNullOrWhiteSpace(args) ? DefaultFormat : args.Trim();
  }

  private const string DefaultFormat = "yyyy-MM-dd";

  [ObservableProperty]
  private string _format = DefaultFormat;

  public override string BuildInnerText()
  {
    var trimmed = Format.Trim();
    // If the edited format is blank, the default is used, so "  " yields CanonicalName followed by
    // ":yyyy-MM-dd" rather than a bare colon.
    if (trimmed.Length == 0)
      trimmed = DefaultFormat;

    return $"{CanonicalName}:{trimmed}";
  }
}
