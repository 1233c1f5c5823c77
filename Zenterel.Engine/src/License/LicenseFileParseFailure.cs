namespace Zenterel.Engine.License;

/// <summary>Why <see cref="LicenseFileParser"/> could not read a licence file.</summary>
public enum LicenseFileParseFailure
{
    Unreadable,
    Incomplete,
}
