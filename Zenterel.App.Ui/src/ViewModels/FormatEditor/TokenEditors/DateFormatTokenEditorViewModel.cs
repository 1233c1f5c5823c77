/*
 * Edits a date token's single format argument, seeding it from the incoming args and writing it
 * back as the canonical name, a colon and the format.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;

/// <summary>
/// Date token: a single format argument.
/// </summary>
internal sealed partial class DateFormatTokenEditorViewModel : FormatTokenEditorViewModelBase
{
    private const string DefaultFormat = "yyyy-MM-dd";

    [ObservableProperty] private string _format = DefaultFormat;

    public DateFormatTokenEditorViewModel(string title, string canonicalName, string args)
        : base(title, canonicalName)
    {
        // Blank or whitespace-only args fall back to the default pattern; otherwise the args are
        // trimmed.
        Format = string.IsNullOrWhiteSpace(args) ? DefaultFormat : args.Trim();
    }

    public override string BuildInnerText()
    {
        var fmt = Format.Trim();
        // A cleared field is rebuilt with the default, so "   " yields "<name>:yyyy-MM-dd".
        if (fmt.Length == 0)
            fmt = DefaultFormat;

        return $"{CanonicalName}:{fmt}";
    }
}
