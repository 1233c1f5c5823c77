/*
 * Edits an isempty format token. The constructor parses the token's named options into Value.
 * BuildInnerText rebuilds the token text as the canonical name, a colon and the joined value
 * option.
 */
using CommunityToolkit.Mvvm.ComponentModel;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;

internal sealed partial class IsEmptyFormatTokenEditorViewModel : FormatTokenEditorViewModelBase {
  private const string DefaultValue = "<file-name>";

  [ObservableProperty]
  private string _value = DefaultValue;

  public IsEmptyFormatTokenEditorViewModel(
    string args
  ) : base(
    "Is Empty",
    "isempty"
  ) {
    Dictionary<string, string> options;
    if( !NamedFormatOptionsBuilder.TryParse(
      args,
      out options
    ) || options.Count == 0
    ) {
      // If the arguments fail to parse or yield no options, Value keeps its default.
      return;
    }

    Value = NamedFormatOptionsBuilder.GetString(
      options,
      "value",
      DefaultValue
    );
  }

  public override string BuildInnerText() {
    // Blank or whitespace-only input falls back to the default, so the rebuilt token always
    // carries a value option; any other input is trimmed.
    var value = string.IsNullOrWhiteSpace(Value)
      ? DefaultValue
      : Value.Trim();

    var args = NamedFormatOptionsBuilder.Join(
      ("value", value)
    );

    return CanonicalName + ":" + args;
  }
}
