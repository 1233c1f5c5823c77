/*
 * Wraps a LicenseFileParseFailure in an exception whose message is picked from the failure, so
 * callers can branch on Failure instead of on text. The parser raises it and the service filters
 * on it.
 */
using System;

namespace Zenterel.Engine.License;

public sealed class LicenseFileException : Exception
{
    public LicenseFileException(LicenseFileParseFailure failure)
        : base(_DiagnosticMessage(failure))
    {
        Failure = failure;
    }

    public LicenseFileException(LicenseFileParseFailure failure, Exception innerException)
        : base(_DiagnosticMessage(failure), innerException)
    {
        Failure = failure;
    }

    public LicenseFileParseFailure Failure { get; }

    /// <summary>
    /// Failure values without a case here fall back to the generic message rather than throwing.
    /// </summary>
    private static string _DiagnosticMessage(LicenseFileParseFailure failure)
    {
        return failure switch
        {
            LicenseFileParseFailure.Unreadable => "License file is unreadable.",
            LicenseFileParseFailure.Incomplete => "License file is incomplete.",
            _ => "License file could not be used."
        };
    }
}
