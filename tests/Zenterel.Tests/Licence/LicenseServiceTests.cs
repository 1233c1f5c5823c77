/*
 * Drives LicenseService against a fresh temporary folder and a machine code derived from a fixed
 * hardware id, so the licence results do not depend on the host. The constructor refreshes the
 * entitlement once, so each test starts with the free entitlement. Dispose releases the service
 * before it deletes the folder and any licence file written into it.
 */
using Zenterel.Engine.License;

namespace Zenterel.Tests.Licence;

public sealed class LicenseServiceTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("zenterel-licence-").FullName;
    private readonly LicenseService _service;

    public LicenseServiceTests()
    {
        _service = new LicenseService(_dir, MachineCodeProvider.FromHardwareId("test-machine"), LicensePublicKey.CreateVerifier());
        _service.RefreshEntitlement();
    }

    public void Dispose()
    {
        _service.Dispose();
        Directory.Delete(_dir, true);
    }

    [Fact]
    public void WithoutLicenceFileTheFreeCapRefusesOnlyARealGoOfMoreThanTwentyItems()
    {
        var free = _service.Entitlement;

        Assert.False(free.IsPro);
        // 21 is refused and 20 is allowed, so the capped limit is 20 items inclusive. Dry runs and
        // undo are allowed even at 500 items.
        Assert.False(free.IsCommitAllowed(dryRun: false, RenameCommitCapMode.Capped, 21));
        Assert.True(free.IsCommitAllowed(dryRun: false, RenameCommitCapMode.Capped, 20));
        Assert.True(free.IsCommitAllowed(dryRun: true, RenameCommitCapMode.Capped, 500));
        Assert.True(free.IsCommitAllowed(dryRun: false, RenameCommitCapMode.Capped, 500, isUndo: true));
    }

    // Hand-made files: the seal is 0x01 followed by bytes that are no signature, or missing.
    [Theory]
    [InlineData("Seats: 1", "License Code:", LicenseFileRejectReason.Incomplete)]
    [InlineData("Seats: 1", "License Code: AQ==", LicenseFileRejectReason.NotAccepted)]
    [InlineData("Seats: 1", "License Code: AQIDBAUGBwgJCgsMDQ4PEBESExQVFhcYGRobHB0eHw==", LicenseFileRejectReason.NotAccepted)]
    [InlineData("Seats: 2", "License Code: AgIDBAUGBwgJCgsMDQ4PEBESExQVFhcYGRobHB0eHw==", LicenseFileRejectReason.NotAccepted)]
    [InlineData("Seats: 1\nMachine code: 80", "License Code: AQIDBAUGBwgJCgsMDQ4PEBESExQVFhcYGRobHB0eHw==", LicenseFileRejectReason.MachineMismatch)]
    public void LicenceFileWithoutAValidSealIsRefusedWithItsReason(string seatsAndMachine, string sealLine, LicenseFileRejectReason expected)
    {
        // The lines follow the licence text layout that Unlock parses; only the seats, machine and
        // seal lines vary between cases.
        var text = $"Name: Test User\n{seatsAndMachine}\nExpires: never\n{sealLine}\n---\n";

        var rejected = Assert.Throws<LicenseFileRejectException>(() => _service.Unlock(text));
        Assert.Equal(expected, rejected.Reason);
        // Unlock throws before anything is saved, so a rejected licence leaves no file behind.
        Assert.False(File.Exists(_service.LicenseFilePath));

        // Placing the same text directly in the licence path and refreshing shows that a file read
        // from disk is also refused, and the free entitlement remains.
        File.WriteAllText(_service.LicenseFilePath, text);
        _service.RefreshEntitlement();
        Assert.False(_service.Entitlement.IsPro);
    }

    [Fact]
    public void MachineCodeIsComputedOnThisMachine()
    {
        var machineId = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id") : Environment.MachineName;

        // Any hardware id yields '8' followed by digits. The blank id has a fixed expected code,
        // which pins the derivation.
        Assert.Matches("^8[0-9]+$", MachineCodeProvider.FromHardwareId(machineId));
        Assert.Equal("87203", MachineCodeProvider.FromHardwareId(" "));
    }
}
