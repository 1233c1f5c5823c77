/*
 * Filter target naming one ASF descriptor, stored after OverlayTargetKeys.Canonical checks it
 * against AsfDescriptorNames.All.
 */
using Zenterel.Models.Tags.Audio.Asf;

namespace Zenterel.Models.Filters;

public sealed record AsfFieldTarget : FilterTarget, IAudioOverlayFilterTarget {
    public AsfFieldTarget(string Key) => key = OverlayTargetKeys.Canonical(Key, AsfDescriptorNames.All);

    /// <summary>
    /// Record equality compares this field, so it sees the key only as Canonical returned it.
    /// </summary>
    private readonly string key;
    public string Key {
        get => key;
        init => key = OverlayTargetKeys.Canonical(value, AsfDescriptorNames.All);
    }

    public void Deconstruct(out string Key) => Key = this.Key;
}
