/*
 * Edits a geo-nearby token, whose only argument is an optional language code offered from the
 * GeoNames list but typed freely.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.Models.Media;

namespace Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;

/// <summary>Nearby place token: <c>geo-nearby[:language]</c> (no language: the configured GeoNames language).</summary>
internal sealed partial class GeoNearbyFormatTokenEditorViewModel : FormatTokenEditorViewModelBase
{
    [ObservableProperty] private string _language;

    public GeoNearbyFormatTokenEditorViewModel(string? args)
        : base("Nearby Place", "geo-nearby")
    {
        // The args are kept as typed, only trimmed.
        _language = args?.Trim() ?? string.Empty;
    }

    public IReadOnlyList<string> Languages => GeoNamesDefaults.LanguageChoices;

    /// <summary>
    /// An empty language writes the bare "geo-nearby"; "de" writes "geo-nearby:de".
    /// </summary>
    public override string BuildInnerText() =>
        string.IsNullOrWhiteSpace(Language) ? CanonicalName : CanonicalName + ":" + Language.Trim();
}
