namespace Zenterel.Metadata.Audio.Tags;

/// <summary>The audio containers whose tags the audio tag setter reads and writes.</summary>
public enum AudioContainerFormat
{
    Unknown,
    Mpeg,
    Flac,
    Ogg,
    Mp4,
    Wav,
    Aiff,
    Ape,
    WavPack,
    MusePack,
    Asf,
}

/// <summary>Tells which audio container an opened TagLib# file is (Unknown for images, video-only files and others).</summary>
public static class AudioTagContainerDetector
{
    public static AudioContainerFormat DetectFrom(TagLib.File file)
    {
        ArgumentNullException.ThrowIfNull(file);

        // TagLib# also opens images and video-only files; those carry no audio stream.
        if (file.Properties is null || (file.Properties.MediaTypes & TagLib.MediaTypes.Audio) == 0)
        {
            return AudioContainerFormat.Unknown;
        }

        return file switch
        {
            TagLib.Mpeg.AudioFile => AudioContainerFormat.Mpeg,
            TagLib.Flac.File => AudioContainerFormat.Flac,
            TagLib.Ogg.File => AudioContainerFormat.Ogg,
            TagLib.Mpeg4.File => AudioContainerFormat.Mp4,
            TagLib.Riff.File => AudioContainerFormat.Wav,
            TagLib.Aiff.File => AudioContainerFormat.Aiff,
            TagLib.Ape.File => AudioContainerFormat.Ape,
            TagLib.WavPack.File => AudioContainerFormat.WavPack,
            TagLib.MusePack.File => AudioContainerFormat.MusePack,
            TagLib.Asf.File => AudioContainerFormat.Asf,
            _ => AudioContainerFormat.Unknown,
        };
    }
}
