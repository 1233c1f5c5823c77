/*
 * One shared wrapper strategy, used for every managed-to-COM and COM-to-managed conversion.
 */
using System.Runtime.InteropServices.Marshalling;
using System.Runtime.Versioning;

namespace Zenterel.ShellVerb.Com;

[SupportedOSPlatform("windows")]
internal static class ShellVerbComWrappers {
    public static StrategyBasedComWrappers Instance { get; } = new();
}
