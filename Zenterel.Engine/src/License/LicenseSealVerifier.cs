/*
 * Checks a license seal: a Base64 string whose first decoded byte is the seat count and whose
 * remaining bytes are an RSA-PSS SHA-256 signature. Verify trims the name and decodes the seal. It
 * then rebuilds the signed message from name, machine code, a fixed marker, a version code and the
 * ISO expiry date, and verifies it with the supplied public key. Every rejection surfaces as
 * LicenseSealException with a diagnostic message. BuildMessageToSign exposes the same message
 * layout to other callers.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace Zenterel.Engine.License;

public static class LicenseSealVerifier
{
    public static void Verify(
        string userName,
        string machineOrEmpty,
        DateOnly expiresDate,
        string licenseSeal,
        int seatCount,
        RSA publicKey)
    {
        var name = _RequireNameAndDecodeSeal(userName, licenseSeal, seatCount, out var signature);
        // A null machine is treated as empty, the same as an unbound license.
        var machine = machineOrEmpty ?? String.Empty;
        // The version code here is fixed, so a seal signed over any other version code fails
        // verification.
        var message = _BuildMessageToSign(name, machine, expiresDate, "8");
        var expiresText = expiresDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        // The failure detail carries only lengths, seats and expiry, not the name or machine text.
        var detail = $"name length {name.Length}, machine length {machine.Length}, seats {seatCount}, expires {expiresText}";
        _VerifySignature(publicKey, message, signature, detail);
    }

    public static string BuildMessageToSign(
        string? userName,
        string? machineOrEmpty,
        DateOnly expiresDate,
        string versionCode) =>
        _BuildMessageToSign(userName, machineOrEmpty, expiresDate, versionCode);

    private static string _RequireNameAndDecodeSeal(
        string userName,
        string licenseSeal,
        int seatCount,
        out byte[] signature)
    {
        if (string.IsNullOrWhiteSpace(userName) || string.IsNullOrWhiteSpace(licenseSeal))
        {
            throw new LicenseSealException("License seal rejected: name or seal is blank.");
        }

        // The seat count must fit in the single leading byte, so only 1 through 255 are allowed.
        if (seatCount < 1 || seatCount > 255)
        {
            throw new LicenseSealException(
                $"License seal rejected: seat count {seatCount} is out of range.");
        }

        var name = userName.Trim();
        // Whitespace inside the seal is removed before decoding, so wrapped or spaced seals still
        // decode.
        var seal = TrimLicenseSeal(licenseSeal);
        byte[] data;

        try
        {
            data = Convert.FromBase64String(seal);
        }
        catch (FormatException exception)
        {
            throw new LicenseSealException("License seal rejected: Base64 decode failed.", exception);
        }

        // At least one count byte and one signature byte are required before splitting.
        if (data.Length < 2)
        {
            throw new LicenseSealException(
                $"License seal rejected: decoded seal is too short ({data.Length} bytes).");
        }

        var countByte = data[0];
        if (countByte != seatCount)
        {
            throw new LicenseSealException(
                $"License seal rejected: seal seat count {countByte} does not match expected {seatCount}.");
        }

        // Drops the count byte, e.g. a decoded seal of 129 bytes yields a 128-byte signature.
        signature = new byte[data.Length - 1];
        Buffer.BlockCopy(data, 1, signature, 0, signature.Length);
        return name;
    }

    private static void _VerifySignature(RSA publicKey, string message, byte[] signature, string diagnosticDetail)
    {
        ArgumentNullException.ThrowIfNull(publicKey);

        // The message is hashed as UTF-16 little-endian bytes, so a signer must encode it the same
        // way.
        var messageBytes = Encoding.Unicode.GetBytes(message);
        try
        {
            var ok = publicKey.VerifyData(
                messageBytes,
                signature,
                HashAlgorithmName.SHA256,
                RSASignaturePadding.Pss);

            if (!ok)
            {
                throw new LicenseSealException(
                    "License seal rejected: RSA-PSS SHA-256 verify failed (" + diagnosticDetail + ").");
            }
        }
        catch (CryptographicException exception)
        {
            // Malformed keys or signatures that make RSA throw are reported as a rejected seal,
            // just like a failed verify.
            throw new LicenseSealException(
                "License seal rejected: cryptographic error during RSA verify.", exception);
        }
    }

    private static string _BuildMessageToSign(
        string? userName,
        string? machineOrEmpty,
        DateOnly expiresDate,
        string versionCode)
    {
        var expiresText = expiresDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        // Plain concatenation with no separators, e.g. name "A", machine "M1", version "8" gives
        // "AM1PRO8" followed by the yyyy-MM-dd date.
        return (userName ?? String.Empty)
               + (machineOrEmpty ?? String.Empty)
               + "PRO"
               + versionCode
               + expiresText;
    }

    public static string TrimLicenseSeal(string licenseSeal)
    {
        // Blank input returns empty; otherwise every whitespace character is removed, inner ones
        // included.
        var span = licenseSeal.AsSpan().Trim();
        if (span.Length == 0)
        {
            return String.Empty;
        }

        var buffer = new char[span.Length];
        var written = 0;
        foreach (var ch in span)
        {
            if (!char.IsWhiteSpace(ch))
            {
                buffer[written++] = ch;
            }
        }

        return new string(buffer, 0, written);
    }
}

/// <summary>
/// Signals a rejected seal; a blank message falls back to a default text, so the exception message
/// is never empty.
/// </summary>
public sealed class LicenseSealException : Exception
{
    private const string _DefaultDiagnosticMessage = "License seal was not accepted.";

    public LicenseSealException()
        : base(_DefaultDiagnosticMessage)
    {
    }

    public LicenseSealException(string message)
        : base(string.IsNullOrWhiteSpace(message) ? _DefaultDiagnosticMessage : message)
    {
    }

    public LicenseSealException(Exception innerException)
        : base(_DefaultDiagnosticMessage, innerException)
    {
    }

    public LicenseSealException(string message, Exception innerException)
        : base(string.IsNullOrWhiteSpace(message) ? _DefaultDiagnosticMessage : message, innerException)
    {
    }
}
