/*
 * Filter target naming one Apple atom key; both the constructor and init pass it through
 * OverlayTargetKeys.Canonical against AppleAtomKeys.All.
 */
using Zenterel.Models.Tags.Audio.Apple;

namespace Zenterel.Models.Filters;

public sealed record AppleFieldTarget : FilterTarget, IAudioOverlayFilterTarget {
    public AppleFieldTarget(string Key) => key = OverlayTargetKeys.Canonical(Key, AppleAtomKeys.All);

    private readonly string key;
    public string Key {
        get => key;
        init => key = OverlayTargetKeys.Canonical(value, AppleAtomKeys.All);
    }

    /// <summary>
    /// Written by hand because this record is not positional, so no Deconstruct is generated.
    /// </summary>
    public void Deconstruct(out string Key) => Key = this.Key;
}
