namespace Zenterel.Engine.License;

/// <summary>Why <see cref="LicenseService"/> refused a licence file.</summary>
public enum LicenseFileRejectReason
{
    Incomplete,
    MachineMismatch,
    NotAccepted,
    Expired,
}
