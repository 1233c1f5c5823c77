/*
 * Reports whether the process runs with a Windows package identity by asking kernel32 for the
 * current package full name. Off Windows it returns false without making the native call, and the
 * platform attributes keep the import confined to Windows paths.
 */
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace Zenterel.App.Ui.Services.Shell;

public static class WindowsAppPackage
{
    private const int ErrorNoPackage = 15700; // APPMODEL_ERROR_NO_PACKAGE
    private const int ErrorInsufficientBuffer = 122;

    [DllImport("kernel32.dll", EntryPoint = "GetCurrentPackageFullName", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
    [SupportedOSPlatform("windows")]
    private static extern int GetCurrentPackageFullName(ref int packageFullNameLength, char[]? packageFullName);

    public static bool IsRunningWithIdentity()
    {
        if (!OperatingSystem.IsWindows())
            return false;

        return _HasPackageIdentity();
    }

    [SupportedOSPlatform("windows")]
    private static bool _HasPackageIdentity()
    {
        // Probing with zero length and no buffer either reports no package, or fails with
        // insufficient buffer and writes the needed size into length.
        var length = 0;
        var error = _GetCurrentPackageFullName(ref length, null);

        if (error == ErrorNoPackage)
            return false;

        // Any other result counts as identity only when it is zero; a size reported as zero or
        // negative cannot be allocated, so it stops here too.
        if (error != ErrorInsufficientBuffer || length <= 0)
            return error == 0;

        // The second call fills a buffer of the reported size, and only its success decides the
        // answer.
        var buffer = new char[length];
        error = _GetCurrentPackageFullName(ref length, buffer);
        return error == 0;
    }

    [SupportedOSPlatform("windows")]
    private static int _GetCurrentPackageFullName(ref int length, char[]? buffer) =>
        GetCurrentPackageFullName(ref length, buffer);
}
