using System.Globalization;

namespace Zenterel.Engine.License;

/// <summary>
/// Produces the machine code from a hardware-ID string. Algorithm:
/// <code>
///   1. Let HARD_ID = (hardware identifier, trimmed) — empty / whitespace becomes "111".
///   2. lcode = sum of ((BYTE)HARD_ID[i] * (BYTE)HARD_ID[i]) over every UTF-16 code unit.
///   3. MACH_CODE = '8' + lcode.ToString(CultureInfo.InvariantCulture).
/// </code>
/// Kept as a pure static (no I/O) so unit tests can drive <see cref="FromHardwareId"/> directly
/// with fixture IDs.
/// </summary>
public static class MachineCodeProvider
{
    // Fallback ID used when the hardware source is empty, so the deterministic algorithm
    // produces the same code on every machine we can't identify.
    internal const string FallbackHardwareId = "111";

    /// <summary>
    /// Computes the machine code from an arbitrary hardware-ID string. Each UTF-16 code unit
    /// contributes the square of its low byte.
    /// </summary>
    public static string FromHardwareId(string? hardwareId)
    {
        ArgumentNullException.ThrowIfNull(hardwareId);
        // Null throws, but empty or whitespace input uses the fallback. Example for "111": '1' is
        // 49, and 49*49 = 2401, so 3*2401 = 7203 and the code is "87203".
        var source = string.IsNullOrWhiteSpace(hardwareId) ? FallbackHardwareId : hardwareId.Trim();

        var lcode = 0;
        foreach (var ch in source)
        {
            // Only the low byte counts, so 'A' (U+0041) and U+0141 both add 65*65 = 4225. Each
            // term is at most 255*255 = 65025.
            var unsignedByte = (byte)ch;
            lcode += unsignedByte * unsignedByte;
        }

        return "8" + lcode.ToString(CultureInfo.InvariantCulture);
    }
}
