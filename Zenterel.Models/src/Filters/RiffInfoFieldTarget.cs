/*
 * Filter target naming one RIFF INFO key. Unlike the other audio targets, it uses
 * OverlayTargetKeys.Normalize and has no list of known keys.
 */
namespace Zenterel.Models.Filters;

public sealed record RiffInfoFieldTarget : FilterTarget, IAudioOverlayFilterTarget {
    public RiffInfoFieldTarget(string Key) => key = OverlayTargetKeys.Normalize(Key);

    private readonly string key;
    public string Key {
        get => key;
        init => key = OverlayTargetKeys.Normalize(value);
    }

    public void Deconstruct(out string Key) => Key = this.Key;
}
