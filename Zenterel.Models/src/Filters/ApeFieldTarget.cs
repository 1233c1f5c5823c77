/*
 * Filter target naming one APE tag key, stored as OverlayTargetKeys.Canonical returns it when
 * checked against ApeKnownKeys.All.
 */
using Zenterel.Models.Tags.Audio.Ape;

namespace Zenterel.Models.Filters;

public sealed record ApeFieldTarget : FilterTarget, IAudioOverlayFilterTarget {
    public ApeFieldTarget(string Key) => key = OverlayTargetKeys.Canonical(Key, ApeKnownKeys.All);

    private readonly string key;
    public string Key {
        get => key;
        // The init accessor repeats the constructor's step, so with-expressions and object
        // initializers store the key in the same form.
        init => key = OverlayTargetKeys.Canonical(value, ApeKnownKeys.All);
    }

    public void Deconstruct(out string Key) => Key = this.Key;
}
