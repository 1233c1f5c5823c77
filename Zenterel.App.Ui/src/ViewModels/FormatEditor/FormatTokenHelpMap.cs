namespace Zenterel.App.Ui.ViewModels.FormatEditor;

/// <summary>
/// The help pages of the format tokens (FormatTokenHelp reads them): one page per token group (a sub-group without
/// its own page uses its parent's through the picker's common-path rule), a few tokens with a page of their own, and
/// the list of every page the Help folder must hold.
/// </summary>
internal static class FormatTokenHelpMap
{
    public static Dictionary<string, string> TokenGroupPathToHelpFile { get; } = new(StringComparer.OrdinalIgnoreCase)
    {
        ["General"] = "formatting-tokens-general.html",
        ["File Properties"] = "formatting-tokens-file-properties.html",
        ["Text"] = "formatting-tokens-text.html",
        ["Logic"] = "formatting-tokens-logic.html",
        ["Image"] = "formatting-tokens-image.html",
        [@"Image\Exif"] = "formatting-tokens-exif.html",
        [@"Image\Geo"] = "formatting-tokens-geo.html",
        ["Audio"] = "formatting-tokens-audio.html",
    };

    public static Dictionary<string, string> TokenCanonicalNameToHelpFile { get; } = new(StringComparer.OrdinalIgnoreCase)
    {
        ["counter"] = "formatting-token-counter.html",
        ["if"] = "formatting-token-if.html",
    };

    public static IEnumerable<string> AllRequiredHelpFileNames =>
        new[] { FormatTokenHelp.HubFileName }
            .Concat(TokenGroupPathToHelpFile.Values)
            .Concat(TokenCanonicalNameToHelpFile.Values)
            .Distinct(StringComparer.OrdinalIgnoreCase);
}
