/*
 * Shared editor for two-operand comparison tokens. Subclasses supply the option keys and defaults,
 * then call LoadCompareArgs to fill Left, Right and CaseSensitive from the parsed arguments.
 * BuildInnerText turns the current values back into the canonical name, a colon and the joined
 * options. Automation IDs are built from the canonical name and the option keys.
 */
using CommunityToolkit.Mvvm.ComponentModel;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;

internal abstract partial class LogicCompareFormatTokenEditorViewModelBase
  : FormatTokenEditorViewModelBase {
  private readonly string _leftKey;
  private readonly string _rightKey;
  private readonly string _defaultLeft;
  private readonly string _defaultRight;

  [ObservableProperty]
  private string _left;

  [ObservableProperty]
  private string _right;

  [ObservableProperty]
  private bool _caseSensitive;

  protected LogicCompareFormatTokenEditorViewModelBase(
    string title,
    string canonicalName,
    string leftKey,
    string rightKey,
    string defaultLeft,
    string defaultRight
  ) : base(
    title,
    canonicalName
  ) {
    _leftKey = leftKey;
    _rightKey = rightKey;
    _defaultLeft = defaultLeft;
    _defaultRight = defaultRight;

    LeftFieldLabel = "Left:";
    RightFieldLabel = "Right:";

    // The backing fields are set directly, so the defaults hold before any loading and no change
    // notification is raised.
    _left = defaultLeft;
    _right = defaultRight;
  }

  public string LeftFieldLabel { get; protected set; }
  public string RightFieldLabel { get; protected set; }

  /// <summary>
  /// For example, canonical name startswith with key text gives ui.startswith-token-text.
  /// </summary>
  public string LeftAutomationId => "ui."
    + CanonicalName
    + "-token-"
    + _leftKey;

  public string RightAutomationId => "ui."
    + CanonicalName
    + "-token-"
    + _rightKey;

  public string CaseSensitiveAutomationId => "ui."
    + CanonicalName
    + "-token-case-sensitive";

  public override string BuildInnerText() {
    var left = string.IsNullOrWhiteSpace(Left)
      ? _defaultLeft
      : Left.Trim();

    // Unlike Left, Right is neither trimmed nor replaced by its default when blank, so empty or
    // space-padded text is written as is; only null becomes empty.
    var right = Right ?? string.Empty;

    // caseSensitive is written only when true; false is also the value LoadCompareArgs assumes
    // when the key is absent, so leaving it out round-trips.
    var args = NamedFormatOptionsBuilder.Join(
      CaseSensitive
        ? [
          (_leftKey, left),
          (_rightKey, right),
          ("caseSensitive", NamedFormatOptionsBuilder.FormatBool(true)),
        ]
        : [
          (_leftKey, left),
          (_rightKey, right),
        ]
    );

    return CanonicalName + ":" + args;
  }

  /// <summary>
  /// Missing keys take the constructor defaults, and a missing caseSensitive reads as false;
  /// arguments that fail to parse or yield no options leave all three properties unchanged.
  /// </summary>
  protected void LoadCompareArgs(
    string args
  ) {
    Dictionary<string, string> options;
    if( !NamedFormatOptionsBuilder.TryParse(
      args,
      out options
    ) || options.Count == 0
    ) {
      return;
    }

    Left = NamedFormatOptionsBuilder.GetString(
      options,
      _leftKey,
      _defaultLeft
    );

    Right = NamedFormatOptionsBuilder.GetString(
      options,
      _rightKey,
      _defaultRight
    );

    CaseSensitive = NamedFormatOptionsBuilder.GetBool(
      options,
      "caseSensitive",
      false
    );
  }
}
