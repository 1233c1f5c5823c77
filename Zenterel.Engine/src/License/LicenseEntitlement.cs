/*
 * Models what a user is entitled to. Free has no name. An active Pro carries a trimmed name and
 * optional dates. An expired entitlement keeps its name but is flagged, so IsPro turns false. The
 * two factory methods split on UTC today, so a caller cannot build an active Pro past its end day
 * or an expired one that is still in range. IsCommitAllowed gates a rename commit and applies a
 * 20-file limit only to a real, capped, non-undo commit by a non-Pro entitlement.
 */
using System;

namespace Zenterel.Engine.License;

public sealed record LicenseEntitlement(
    string? ProName = null,
    DateOnly? IssueDate = null,
    DateOnly? ExpiresDate = null)
{
    public static LicenseEntitlement Free { get; } = new();

    /// <summary>
    /// Only CreateExpired sets this; records built any other way start with it false.
    /// </summary>
    public bool IsExpired { get; private init; }

    public bool IsPro => !IsExpired && !string.IsNullOrWhiteSpace(ProName);

    public static LicenseEntitlement CreatePro(string proName, DateOnly? issueDate = null, DateOnly? expiresDate = null)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(proName);
        // An end day equal to UTC today still counts as active; only an end day before today
        // throws.
        if (expiresDate is { } end)
        {
            var today = DateOnly.FromDateTime(DateTime.UtcNow);
            if (today > end)
            {
                throw new ArgumentOutOfRangeException(nameof(expiresDate), expiresDate,
                    "Active Pro requires Expires on or after UTC today; use CreateExpired for past dates.");
            }
        }

        return new LicenseEntitlement(proName.Trim(), issueDate, expiresDate);
    }

    public static LicenseEntitlement CreateExpired(string name, DateOnly expiresDate)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(name);
        var today = DateOnly.FromDateTime(DateTime.UtcNow);
        if (today <= expiresDate)
        {
            throw new ArgumentOutOfRangeException(nameof(expiresDate), expiresDate,
                "CreateExpired requires a past inclusive end day; use CreatePro while still valid.");
        }

        return new LicenseEntitlement(name.Trim(), ExpiresDate: expiresDate) { IsExpired = true };
    }

    public bool IsCommitAllowed(bool dryRun, RenameCommitCapMode capMode, int fileCount, bool isUndo = false)
    {
        if (dryRun)
        {
            return true;
        }

        if (capMode != RenameCommitCapMode.Capped)
        {
            return true;
        }

        if (isUndo)
        {
            return true;
        }

        return CanRename(fileCount);
    }

    internal bool CanRename(int fileCount)
    {
        if (IsPro)
        {
            return true;
        }

        // For a non-Pro entitlement, including an expired Pro, twenty files pass and twenty-one
        // fail.
        return fileCount <= 20;
    }
}
