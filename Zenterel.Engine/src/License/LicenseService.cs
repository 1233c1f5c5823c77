/*
 * Holds the current license entitlement for one machine and moves it between Free, Pro and expired
 * states based on license file text. The text passes through the parser, a single-seat check, a
 * machine-binding check and the seal verifier. An expiry split then produces an active or expired
 * entitlement. RefreshEntitlement reloads the stored file and falls back to Free on any failure,
 * while Unlock and ValidateLicenseFileText throw LicenseFileRejectException and also refuse
 * expired files. The service disposes the RSA key it is given, and RefreshEntitlement,
 * ValidateLicenseFileText, Unlock and Clear throw once disposed.
 */
using System;
using System.Security.Cryptography;

namespace Zenterel.Engine.License;

public sealed class LicenseService : IDisposable
{
    private readonly LicenseStore _store;
    private readonly RSA _publicKey;
    private bool _disposed;

    /// <summary>
    /// Starts as Free until RefreshEntitlement or Unlock replaces it.
    /// </summary>
    public LicenseEntitlement Entitlement { get; private set; } = LicenseEntitlement.Free;

    public LicenseService(string licenseDirectory, string machineCode, RSA publicKey)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(licenseDirectory);
        ArgumentException.ThrowIfNullOrWhiteSpace(machineCode);
        ArgumentNullException.ThrowIfNull(publicKey);
        _store = new LicenseStore(licenseDirectory);
        // Trimmed once here so later machine comparisons use the clean code.
        MachineCode = machineCode.Trim();
        _publicKey = publicKey;
    }

    public string MachineCode { get; }

    public string LicenseFilePath => _store.LicenseFilePath;

    public void RefreshEntitlement()
    {
        _ThrowIfDisposed();
        try
        {
            var text = _store.TryLoadLicenseFile();
            if (text is null)
            {
                Entitlement = LicenseEntitlement.Free;
                return;
            }

            Entitlement = _EntitleFromLicenseFileText(text);
        }
        catch (Exception exception)
        {
            // Any failure, including a rejected or expired-but-unverifiable file, is logged and
            // downgrades to Free rather than propagating.
            Serilog.Log.Warning(exception, "License entitlement refresh failed; treating as Free.");
            Entitlement = LicenseEntitlement.Free;
        }
    }

    public string? ValidateLicenseFileText(string licenseFileText)
    {
        _ThrowIfDisposed();
        ArgumentException.ThrowIfNullOrWhiteSpace(licenseFileText);
        // Validates without saving or touching Entitlement, and returns the trimmed license name.
        var entitlement = _EntitleFromLicenseFileText(licenseFileText);
        _ThrowIfExpired(entitlement);
        return entitlement.ProName;
    }

    public void Unlock(string licenseFileText)
    {
        _ThrowIfDisposed();
        ArgumentException.ThrowIfNullOrWhiteSpace(licenseFileText);
        var entitlement = _EntitleFromLicenseFileText(licenseFileText);
        _ThrowIfExpired(entitlement);
        // The file is saved only after full validation, and Entitlement changes only after the
        // save returns.
        _store.Save(licenseFileText);
        Entitlement = entitlement;
    }

    public void Clear()
    {
        _ThrowIfDisposed();
        _store.Clear();
        Entitlement = LicenseEntitlement.Free;
    }

    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        _disposed = true;
        // The injected key is disposed here, so the caller must not keep using it.
        _publicKey.Dispose();
    }

    private LicenseEntitlement _EntitleFromLicenseFileText(string text)
    {
        LicenseFileParseResult parsed;
        try
        {
            parsed = LicenseFileParser.ParseText(text);
        }
        catch (LicenseFileException exception) when (exception.Failure == LicenseFileParseFailure.Incomplete)
        {
            // Only Incomplete parse failures are translated into a reject; other parse failures
            // are not caught here.
            throw new LicenseFileRejectException(LicenseFileRejectReason.Incomplete, exception);
        }

        // Multi-seat files are refused before any machine or signature check.
        if (!LicenseFileParser.IsSingleSeat(parsed.SeatCount))
        {
            throw new LicenseFileRejectException(LicenseFileRejectReason.NotAccepted);
        }

        return _Entitle(parsed);
    }

    private LicenseEntitlement _Entitle(LicenseFileParseResult parsed)
    {
        var expires = parsed.ExpiresDate;
        // An unbound file is verified against a message with no machine part.
        var verifyMachine = parsed.BoundMachineCode ?? string.Empty;

        // A machine mismatch is reported separately from a bad seal and is checked before the
        // signature.
        if (parsed.BoundMachineCode is { } bound &&
            !LicenseFileParser.IsMachineMatch(bound, MachineCode))
        {
            throw new LicenseFileRejectException(LicenseFileRejectReason.MachineMismatch);
        }

        try
        {
            // The seat count is passed as 1, in line with the single-seat check, so the seal's
            // first byte must be 1.
            LicenseSealVerifier.Verify(
                parsed.Name,
                verifyMachine,
                expires,
                parsed.LicenseSeal,
                1,
                _publicKey);
        }
        catch (LicenseSealException exception)
        {
            throw new LicenseFileRejectException(LicenseFileRejectReason.NotAccepted, exception);
        }

        // The end day is inclusive: today equal to the expiry still yields Pro, matching the
        // factory boundaries so neither factory throws here.
        var today = DateOnly.FromDateTime(DateTime.UtcNow);
        if (today <= expires)
        {
            return LicenseEntitlement.CreatePro(parsed.Name, parsed.IssueDate, expires);
        }

        return LicenseEntitlement.CreateExpired(parsed.Name, expires);
    }

    private static void _ThrowIfExpired(LicenseEntitlement entitlement)
    {
        if (!entitlement.IsExpired)
        {
            return;
        }

        throw new LicenseFileRejectException(LicenseFileRejectReason.Expired);
    }

    private void _ThrowIfDisposed()
    {
        ObjectDisposedException.ThrowIf(_disposed, this);
    }
}
