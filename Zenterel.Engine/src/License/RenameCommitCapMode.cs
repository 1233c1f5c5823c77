namespace Zenterel.Engine.License;

/// <summary>Whether a real GO is subject to the Free item cap (<see cref="LicenseEntitlement.IsCommitAllowed"/>).</summary>
public enum RenameCommitCapMode
{
    Capped,
    Uncapped,
}
