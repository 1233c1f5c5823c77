/*
 * Reads a plain-text license file of "Label: value" lines into a LicenseFileParseResult. ParseFile
 * maps missing or unreadable files to Unreadable and hands the text to ParseText. ParseText scans
 * line by line, keeps the last value seen for each label, and gathers the seal from the License
 * Code line plus any continuation lines after it. A missing expiry, name, seat count or seal
 * raises Incomplete. The machine and seat helpers are used by the license service after parsing;
 * no signature is checked here.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Zenterel.Engine.License;

public static class LicenseFileParser
{
    public static LicenseFileParseResult ParseFile(string path)
    {
        // Null, blank or nonexistent paths fail before any read is tried.
        if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
        {
            throw new LicenseFileException(LicenseFileParseFailure.Unreadable);
        }

        try
        {
            return ParseText(File.ReadAllText(path));
        }
        catch (IOException exception)
        {
            throw new LicenseFileException(LicenseFileParseFailure.Unreadable, exception);
        }
        catch (UnauthorizedAccessException exception)
        {
            throw new LicenseFileException(LicenseFileParseFailure.Unreadable, exception);
        }
    }

    public static LicenseFileParseResult ParseText(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            throw new LicenseFileException(LicenseFileParseFailure.Incomplete);
        }

        // Normalizing CRLF first keeps Windows-saved files from leaving stray carriage returns at
        // line ends.
        var lines = text.Replace("\r\n", "\n", StringComparison.Ordinal).Split('\n');

        string? name = null;
        string? machineCode = null;
        int? seatCount = null;
        DateOnly? issueDate = null;
        DateOnly? expiresDate = null;

        var sealBuilder = new StringBuilder();
        var inSealBlock = false;

        foreach (var raw in lines)
        {
            // Only trailing whitespace is removed, so a label must start at the first column to be
            // recognized.
            var line = raw.TrimEnd();

            // Every label branch ends the seal block, so a seal is closed by the next recognized
            // label even without a separator. A repeated label overwrites the earlier value.
            if (_TryReadLabeledValue(line, "Issue Date:", out var issueRaw))
            {
                inSealBlock = false;
                // An unparseable issue date becomes null rather than failing, since the issue date
                // is optional in the result.
                issueDate = _TryParseIssueDate(issueRaw);
                continue;
            }

            if (_TryReadLabeledValue(line, "Expires:", out var expiresRaw))
            {
                inSealBlock = false;
                // An unparseable value sets null, so unless a later Expires line parses, the file
                // ends as Incomplete.
                expiresDate = _TryParseExpiresDate(expiresRaw);
                continue;
            }

            if (_TryReadLabeledValue(line, "Name:", out var nameRaw))
            {
                inSealBlock = false;
                name = nameRaw;
                continue;
            }

            if (_TryReadLabeledValue(line, "Machine code:", out var machineRaw))
            {
                inSealBlock = false;
                // A blank Machine code leaves the binding null, which later means the seal is
                // checked against an empty machine string.
                if (!string.IsNullOrWhiteSpace(machineRaw))
                {
                    machineCode = machineRaw.Trim();
                }

                continue;
            }

            if (_TryReadLabeledValue(line, "Seats:", out var seatsRaw))
            {
                inSealBlock = false;
                // Zero, negative or non-numeric seat values are ignored, leaving seatCount as it
                // was (null if never set, which ends as Incomplete).
                if (int.TryParse(seatsRaw.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var seats) &&
                    seats > 0)
                {
                    seatCount = seats;
                }

                continue;
            }

            // Starts a new seal: any text after the label is its first part, and any earlier
            // License Code block is discarded.
            if (_TryReadLabeledValue(line, "License Code:", out var inlineCode))
            {
                inSealBlock = true;
                sealBuilder.Clear();
                sealBuilder.Append(inlineCode);
                continue;
            }

            if (!inSealBlock)
            {
                continue;
            }

            // A "---" separator or any other label-shaped line ends the seal; that line itself is
            // skipped, not parsed.
            if (line.StartsWith("---", StringComparison.Ordinal) || _LooksLikeLabelLine(line))
            {
                inSealBlock = false;
                continue;
            }

            // Continuation lines are trimmed and joined without separators, e.g. "AbC" then "dEf"
            // gives "AbCdEf".
            sealBuilder.Append(line.Trim());
        }

        // Strips all whitespace, so spaces inside an inline seal value never reach Base64
        // decoding.
        var licenseSeal = LicenseSealVerifier.TrimLicenseSeal(sealBuilder.ToString());

        if (expiresDate is null)
        {
            throw new LicenseFileException(LicenseFileParseFailure.Incomplete);
        }

        if (string.IsNullOrWhiteSpace(name) || seatCount is null || string.IsNullOrWhiteSpace(licenseSeal))
        {
            throw new LicenseFileException(LicenseFileParseFailure.Incomplete);
        }

        return new LicenseFileParseResult(
            name.Trim(),
            licenseSeal,
            machineCode,
            seatCount.Value,
            expiresDate.Value,
            issueDate);
    }

    /// <summary>
    /// Exact, case-sensitive comparison after trimming both sides; both arguments must be non-null.
    /// </summary>
    public static bool IsMachineMatch(string fileBoundMachineCode, string liveMachineCode)
    {
        return string.Equals(
            fileBoundMachineCode.Trim(),
            liveMachineCode.Trim(),
            StringComparison.Ordinal);
    }

    /// <summary>
    /// Only a count of exactly one is single-seat.
    /// </summary>
    public static bool IsSingleSeat(int fileSeatCount) => fileSeatCount == 1;

    private static DateOnly? _TryParseExpiresDate(string text)
    {
        var normalized = text.Trim();
        if (String.IsNullOrEmpty(normalized))
        {
            return null;
        }

        // The comparison ignores case, so "Never" and "NEVER" also map to the permanent expiry
        // constant.
        if (string.Equals(normalized, "never", StringComparison.OrdinalIgnoreCase))
        {
            return LicenseConstants.PermanentExpiresDate;
        }

        // Expiry accepts only the yyyy-MM-dd form, unlike the more lenient issue date.
        if (DateOnly.TryParseExact(normalized, "yyyy-MM-dd", CultureInfo.InvariantCulture,
                DateTimeStyles.None, out var parsed))
        {
            return parsed;
        }

        return null;
    }

    private static DateOnly? _TryParseIssueDate(string text)
    {
        var normalized = text.Trim();
        if (string.IsNullOrEmpty(normalized))
        {
            return null;
        }

        // First tries invariant-culture parsing of the whole value, allowing extra whitespace.
        if (DateOnly.TryParse(normalized, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out var invariant))
        {
            return invariant;
        }

        // Fallback: cut the text at the first "UTC" marker and parse what precedes it with US
        // formatting. A marker at position zero causes no cut.
        var utcMarker = normalized.IndexOf("UTC", StringComparison.OrdinalIgnoreCase);
        var dotNetFormat = utcMarker > 0 ? normalized[..utcMarker].Trim() : normalized;
        if (DateTime.TryParse(dotNetFormat, CultureInfo.GetCultureInfo("en-US"), DateTimeStyles.AllowWhiteSpaces, out var utc))
        {
            return DateOnly.FromDateTime(utc);
        }

        return null;
    }

    private static bool _TryReadLabeledValue(string line, string label, out string value)
    {
        value = String.Empty;

        if (!line.StartsWith(label, StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        // The value is whatever follows the label, trimmed. The label match ignores case, so
        // "name:" also works.
        value = line[label.Length..].Trim();
        return true;
    }

    private static bool _LooksLikeLabelLine(string line)
    {
        // A colon at the very start or past index 40 does not make a label line.
        var idx = line.IndexOf(':');
        if (idx <= 0 || idx > 40)
        {
            return false;
        }

        var prefix = line.AsSpan(0, idx);
        // Only letters and whitespace may precede the colon, e.g. "Valid Until:" counts but
        // "Key1:" does not because of the digit.
        foreach (var ch in prefix)
        {
            if (!char.IsLetter(ch) && !char.IsWhiteSpace(ch))
            {
                return false;
            }
        }

        return true;
    }
}
