namespace Zenterel.Metadata.Audio;

/// <summary>The outcome of <see cref="AudioTagSetterSeedReader.TryRead"/>.</summary>
public enum AudioTagSetterSeedStatus
{
    Ok,
    NotAudio,
    NoValidTag,
}
