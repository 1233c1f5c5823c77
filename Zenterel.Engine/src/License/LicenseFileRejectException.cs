/*
 * Carries the reason a license file was refused after parsing, such as a machine mismatch, a seal
 * that fails verification or an expired end day. Each reason maps to a fixed message. The license
 * service throws it from Unlock and ValidateLicenseFileText.
 */
using System;

namespace Zenterel.Engine.License;

public sealed class LicenseFileRejectException : Exception
{
    public LicenseFileRejectException(LicenseFileRejectReason reason)
        : base(_DiagnosticMessage(reason))
    {
        Reason = reason;
    }

    public LicenseFileRejectException(LicenseFileRejectReason reason, Exception innerException)
        : base(_DiagnosticMessage(reason), innerException)
    {
        Reason = reason;
    }

    public LicenseFileRejectReason Reason { get; }

    /// <summary>
    /// Reasons without a case here get the generic "could not be used" text.
    /// </summary>
    private static string _DiagnosticMessage(LicenseFileRejectReason reason)
    {
        return reason switch
        {
            LicenseFileRejectReason.Incomplete => "License file is incomplete.",
            LicenseFileRejectReason.MachineMismatch => "License file machine code does not match this PC.",
            LicenseFileRejectReason.NotAccepted => "License file was not accepted for this PC.",
            LicenseFileRejectReason.Expired => "License file has expired.",
            _ => "License file could not be used."
        };
    }
}
