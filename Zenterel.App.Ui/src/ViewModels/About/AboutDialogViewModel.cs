/*
 * Builds the About dialog's texts once in the constructor from the licence entitlement, the
 * runtime and the assembly's version attributes. The licence action and the two product links are
 * wrapped in commands, and the links go through the injected or default shell opener.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using CommunityToolkit.Mvvm.Input;
using Zenterel.App.Ui.Services.Shell;
using Zenterel.Engine.License;

namespace Zenterel.App.Ui.ViewModels.About;

/// <summary>Help ▸ About: product, version, licence state with its action, the environment, and the two links.</summary>
public sealed class AboutDialogViewModel : ViewModelBase
{
    private readonly IFileShellOpener _shellOpener;

    /// <param name="showLicenseDialog">Opens Unlock Pro / License Information (the licence action link).</param>
    public AboutDialogViewModel(LicenseEntitlement entitlement, Action showLicenseDialog, IFileShellOpener? shellOpener = null)
    {
        ArgumentNullException.ThrowIfNull(entitlement);
        // Callers may inject an opener; otherwise the default from FileShellOpener is used.
        _shellOpener = shellOpener ?? FileShellOpener.CreateDefault();
        LicenseStatusText = LicenseTierText.GetLicenseStatusNotice(entitlement);
        // The ellipsis marks that the link opens a further dialog.
        LicenseActionText = LicenseTierText.FormatLicenseDialogTitle(entitlement.IsPro) + "…";
        LicenseActionCommand = new RelayCommand(showLicenseDialog);
        EnvironmentText = $"{RuntimeInformation.OSDescription} ({RuntimeInformation.OSArchitecture}), {RuntimeInformation.FrameworkDescription}";
        OpenWebSiteCommand = new RelayCommand(() => _shellOpener.OpenWithDefaultApp(ProductUrls.WebSite));
        OpenSupportEmailCommand = new RelayCommand(() => _shellOpener.OpenWithDefaultApp(ProductUrls.SupportEmail));
    }

    public string ProductName => "ZENTEREL 8";

    /// <summary>
    /// Instance mirror of the static CurrentVersion so the view can bind it. CurrentVersion is
    /// computed once per process: the informational version with everything from '+' cut off, so
    /// "8.1.0+a1b2c3" shows as "8.1.0". It falls back to the assembly version and then to an empty
    /// string.
    /// </summary>
    public string Version => CurrentVersion;

    /// <summary>This build's version (informational version without the source hash).</summary>
    public static string CurrentVersion { get; } =
        (typeof(AboutDialogViewModel).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
         ?? typeof(AboutDialogViewModel).Assembly.GetName().Version?.ToString() ?? "").Split('+')[0];

    public string Description => "Renames many files at once with a chain of filters, previewed before anything changes.";

    public string LicenseStatusText { get; }

    /// <summary>
    /// Lets the view hide the status line when the entitlement yields no notice.
    /// </summary>
    public bool HasLicenseStatusText => !string.IsNullOrEmpty(LicenseStatusText);

    public string LicenseActionText { get; }

    public IRelayCommand LicenseActionCommand { get; }

    public string EnvironmentText { get; }

    public IRelayCommand OpenWebSiteCommand { get; }

    public IRelayCommand OpenSupportEmailCommand { get; }
}
