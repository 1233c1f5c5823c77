using Zenterel.Engine.License;

namespace Zenterel.App.Ui.Services.License;

/// <summary>Builds the production <see cref="LicenseService"/> with the embedded verifier and resolved hardware id.</summary>
internal static class LicenseServiceFactory
{
    /// <summary>Creates a <see cref="LicenseService"/> from machine code, persisted files, and local signature verification.</summary>
    /// <returns>The configured license service.</returns>
    public static LicenseService CreateForProduction()
    {
        // Windows reads WMI; other hosts read the machine-id file (empty id -> fallback machine code).
        string hwid = OperatingSystem.IsWindows() ? WindowsHardwareIdProvider.Resolve() : LinuxHardwareIdProvider.Resolve();
        string machineCode = MachineCodeProvider.FromHardwareId(hwid);
        LicenseService service = new(LicenseStore.GetDefaultDirectoryPath(), machineCode, LicensePublicKey.CreateVerifier());
        // Loads and checks stored licences now, so callers receive a service whose entitlement is
        // already evaluated.
        service.RefreshEntitlement();
        return service;
    }
}
