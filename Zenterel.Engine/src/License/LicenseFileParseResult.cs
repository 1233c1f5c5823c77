/*
 * Holds the fields the parser pulled from a license file, before any signature check.
 */
using System;

namespace Zenterel.Engine.License;

public sealed record LicenseFileParseResult(
    string Name,
    string LicenseSeal,
    string? BoundMachineCode,
    int SeatCount,
    DateOnly ExpiresDate,
    DateOnly? IssueDate = null);
