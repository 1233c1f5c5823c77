namespace Zenterel.App.Ui.Services.Shell;

/// <summary>The maker's web addresses the dialogs open (placeholders: the maker's site is not reachable from here).</summary>
public static class ProductUrls
{
    public const string WebSite = "https://www.seldavio.example/zenterel";

    public const string SupportEmail = "mailto:support@seldavio.example";

    public const string FilterWiki = "https://www.seldavio.example/zenterel/wiki/filters";

    /// <summary>The page that issues a licence file for this PC's machine code.</summary>
    public static string BuildActivateUrl(string machineCode) =>
        "https://www.seldavio.example/zenterel/activate?machine=" + Uri.EscapeDataString(machineCode);
}
