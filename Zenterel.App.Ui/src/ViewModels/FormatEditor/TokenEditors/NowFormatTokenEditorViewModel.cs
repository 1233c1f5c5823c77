/*
 * Edits a now token that holds an optional free-text date format.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;

/// <summary>Now token: <c>now</c> (the token's default format) or <c>now:format</c>.</summary>
internal sealed partial class NowFormatTokenEditorViewModel : FormatTokenEditorViewModelBase
{
    [ObservableProperty] private string _format;

    public NowFormatTokenEditorViewModel(string? args)
        : base("Now", "now")
    {
        _format = args?.Trim() ?? string.Empty;
    }

    /// <summary>
    /// A blank format writes the bare "now" so the token's own default applies; otherwise the
    /// trimmed format follows a colon.
    /// </summary>
    public override string BuildInnerText() =>
        string.IsNullOrWhiteSpace(Format) ? CanonicalName : CanonicalName + ":" + Format.Trim();
}
