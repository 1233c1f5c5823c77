/*
 * Builds the user-facing strings and rich text that describe the license state. Menu headers and
 * dialog titles switch on a Pro flag. Status and expiry lines read a LicenseEntitlement. The Free
 * batch-limit messages each embed the same limit of 20. Every date goes through
 * FormatLicenseCalendarDay, so culture-specific date formatting happens in one place. Rich
 * messages are assembled from StyledTextRun pieces with "GO" in bold, and the ones that accept a
 * foreground resource key pass through _WithOptionalForeground to recolor all of their runs.
 */
using System.Globalization;
using Avalonia.Media;
using Zenterel.Engine.License;
using Zenterel.Utils;

namespace Zenterel.App.Ui.ViewModels.About;

public static class LicenseTierText
{
    public const string UnlockProMenuHeader = "_Unlock Pro…";
    public const string LicenseInformationMenuHeader = "_License Information…";
    public const string UnlockProTitle = "Unlock Pro";
    public const string LicenseInformationTitle = "License Information";
    public const string FreeLicenseLimitTitle = "Free license limit";

    /// <summary>
    /// Native menu item header: unlicensed opens key entry; licensed shows license details.
    /// </summary>
    public static string FormatLicenseMenuHeader(bool isPro)
    {
        return isPro ? LicenseInformationMenuHeader : UnlockProMenuHeader;
    }

    /// <summary>License dialog title, matching the license menu item.</summary>
    public static string FormatLicenseDialogTitle(bool isPro)
    {
        return isPro ? LicenseInformationTitle : UnlockProTitle;
    }

    public static string GetLicenseStatusNotice(LicenseEntitlement entitlement)
    {
        ArgumentNullException.ThrowIfNull(entitlement);

        // The expired case is checked first, so an expired Pro license reports its expiry rather
        // than its name. This branch depends on ExpiresDate having a value whenever IsExpired is
        // true.
        return entitlement.IsExpired
            ? $"Pro license expired {FormatLicenseCalendarDay(entitlement.ExpiresDate!.Value)}"
            : entitlement.IsPro
                ? $"Pro license - {entitlement.ProName}"
                : "Free license";
    }

    /// <summary>Formats a license date for display.</summary>
    public static string FormatLicenseCalendarDay(DateOnly date)
    {
        return CultureDateDisplay.FormatDate(date);
    }

    /// <summary>Issue date line for Pro license info.</summary>
    public static string FormatIssueDate(DateOnly issueDate)
    {
        return $"Issue date: {FormatLicenseCalendarDay(issueDate)}";
    }

    public static string FormatExpiresDate(DateOnly expiresDate)
    {
        return $"Expires: {FormatLicenseCalendarDay(expiresDate)}";
    }

    /// <summary>
    /// Expiry line for Pro licenses; empty for free or permanent licenses.
    /// </summary>
    public static string FormatExpiresNotice(LicenseEntitlement entitlement)
    {
        ArgumentNullException.ThrowIfNull(entitlement);

        // Only a Pro entitlement contributes a date. For a Free entitlement the value is null, and
        // the pattern check below then returns an empty string.
        var computed = entitlement.IsPro
            ? entitlement.ExpiresDate
            : null;

        if (computed is not DateOnly expires)
            return string.Empty;

        // The permanent sentinel date means the license does not expire, so no expiry line is
        // shown for it.
        return expires == LicenseConstants.PermanentExpiresDate
            ? string.Empty
            : FormatExpiresDate(expires);
    }

    public static StyledTextDisplay FormatCapExceeded(string? foregroundResourceKey = null)
    {
        // The limit is formatted with the invariant culture, so the number text does not vary with
        // the user's locale.
        var limit = 20.ToString(CultureInfo.InvariantCulture);
        return _WithOptionalForeground(
            foregroundResourceKey,
            new StyledTextRun($"This GO has more than {limit} items. A Free license can rename up to {limit} items in one "),
            new StyledTextRun("GO")
            {
                FontWeight = FontWeight.Bold,
            },
            new StyledTextRun(" operation. A Pro license has unlimited batch size on this PC."));
    }

    /// <summary>Rich text summarizing the Free and Pro batch limits.</summary>
    public static StyledTextDisplay FormatFreeVsProSummary() =>
        StyledTextDisplay.FromRuns(
            new StyledTextRun(
                $"A Free license can rename up to {20.ToString(CultureInfo.InvariantCulture)} items in one "),
            new StyledTextRun("GO")
            {
                FontWeight = FontWeight.Bold,
            },
            new StyledTextRun(" operation.\nA Pro license has unlimited batch size on a single computer."));

    public static StyledTextDisplay FormatFreeStatusHint(string? foregroundResourceKey = null) =>
        _WithOptionalForeground(
            foregroundResourceKey,
            new StyledTextRun($"Free license - rename up to {20.ToString(CultureInfo.InvariantCulture)} items in one "),
            new StyledTextRun("GO")
            {
                FontWeight = FontWeight.Bold,
            },
            new StyledTextRun(" operation."));

    public static string FormatClearConfirmMessage()
    {
        var limit = 20.ToString(CultureInfo.InvariantCulture);
        return $"Return to a Free license? You can rename up to {limit} items in one GO operation.";
    }

    /// <summary>
    /// With no key, the runs are used unchanged. With a key, each run is rebuilt from its text and
    /// font weight, with the key set as its foreground. No other run property is carried over to
    /// the copies.
    /// </summary>
    private static StyledTextDisplay _WithOptionalForeground(
        string? foregroundResourceKey,
        params StyledTextRun[] runs)
    {
        if (string.IsNullOrEmpty(foregroundResourceKey))
            return StyledTextDisplay.FromRuns(runs);

        var result = new StyledTextRun[runs.Length];
        for (var i = 0; i < runs.Length; i++)
        {
            var run = runs[i];
            result[i] = new StyledTextRun(run.Text)
            {
                FontWeight = run.FontWeight,
                ForegroundResourceKey = foregroundResourceKey,
            };
        }

        return StyledTextDisplay.FromRuns(result);
    }
}
