/*
 * Edits a default token that has a value and an optional fallback. The constructor parses named
 * options from args, and BuildInnerText emits them again through NamedFormatOptionsBuilder.Join.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;

/// <summary>
/// Default token: value, optional fallback.
/// </summary>
internal sealed partial class DefaultFormatTokenEditorViewModel : FormatTokenEditorViewModelBase
{
    private const string DefaultValue = "<file-extension>";

    public DefaultFormatTokenEditorViewModel(string args)
        : base("Default", "default")
    {
        if (!NamedFormatOptionsBuilder.TryParse(args, out var opts) || opts.Count == 0)
            return;
        Value = NamedFormatOptionsBuilder.GetString(opts, "value", DefaultValue);
        Fallback = NamedFormatOptionsBuilder.GetString(opts, "fallback", string.Empty);
    }

    [ObservableProperty] private string _value = DefaultValue;
    [ObservableProperty] private string _fallback = string.Empty;

    public override string BuildInnerText()
    {
        // A blank value is replaced by the default, while a null fallback becomes empty and a
        // non-null fallback is passed through untrimmed.
        var v = string.IsNullOrWhiteSpace(Value) ? DefaultValue : Value.Trim();
        var args = NamedFormatOptionsBuilder.Join(
            ("value", v),
            ("fallback", Fallback ?? string.Empty));
        return $"{CanonicalName}:{args}";
    }
}
