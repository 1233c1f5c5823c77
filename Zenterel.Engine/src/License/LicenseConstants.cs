namespace Zenterel.Engine.License;

/// <summary>
/// License-related constants.
/// </summary>
public static class LicenseConstants {
    /// <summary>
    /// Maximum items a free install may process.
    /// </summary>
    public const int FreeItemCountCap = 20;

    /// <summary>Fixed version segment of a license code.</summary>
    public const string VersionCode = "8";

    /// <summary>Default seat count.</summary>
    public const int RequiredSeatCount = 1;

    /// <summary>The <c>Expires</c> date format.</summary>
    public const string ExpiresDateFormat = "yyyy-MM-dd";

    /// <summary>The <c>Expires</c> display for a permanent license.</summary>
    public const string PermanentExpiresLabel = "never";

    /// <summary>The permanent <c>Expires</c> marker.</summary>
    public static readonly DateOnly PermanentExpiresDate = new(9999, 12, 31);
}
