/*
 * Writes a small WAV from SampleFiles and reads its tags and media properties through
 * TagLibFileAccess. It then edits a clone of the read overlay and saves it with
 * AudioTagPersistence.Apply, which takes both the overlay as read and the edited one. Reading back
 * must return the edited overlay with unchanged media properties, and AudioTagSetterSeedReader
 * must see the same values.
 */
using Zenterel.Metadata.Audio;
using Zenterel.Metadata.Audio.Tags;
using Zenterel.Models.Tags.Audio;

namespace Zenterel.Tests.Metadata;

public class AudioTagPersistenceTests
{
    [Fact]
    public void WavInfoTagsAreWrittenAndReadBackWithMediaProperties()
    {
        using var files = new SampleFiles();
        string path = files.Write("take.wav", SampleFiles.Wav());

        TagLibFileSnapshot before = TagLibFileAccess.Read(path);
        Assert.Equal(8000, before.Media.AudioSampleRate);
        Assert.Equal(1, before.Media.AudioChannels);
        Assert.Equal(16, before.Media.BitsPerSample);
        Assert.Equal(100, (int)before.Media.Duration.TotalMilliseconds);

        AudioTagOverlay preview = before.Overlay.Clone();
        preview.SetField(AudioTagBlockKind.RiffInfo, "INAM", "Morning Take");
        preview.SetField(AudioTagBlockKind.RiffInfo, "IART", "Ann Example");
        preview.SetField(AudioTagBlockKind.RiffInfo, "ITRK", "3");
        AudioTagPersistence.Apply(path, before.Overlay, preview);

        TagLibFileSnapshot after = TagLibFileAccess.Read(path);
        Assert.Equal(preview, after.Overlay);
        Assert.Equal(8000, after.Media.AudioSampleRate);
        Assert.Equal(AudioTagSetterSeedStatus.Ok, AudioTagSetterSeedReader.TryRead(path, out AudioTagSetterSeedValues seed));
        // No year field was set, and the seed reports the year as "0".
        Assert.Equal(("Morning Take", "Ann Example", "3", "0"), (seed.Title, seed.Performers, seed.Track, seed.Year));

        AudioTagOverlay cleared = after.Overlay.Clone();
        // Setting a field to null removes it; the read-back returns null for it.
        cleared.SetField(AudioTagBlockKind.RiffInfo, "IART", null);
        AudioTagPersistence.Apply(path, after.Overlay, cleared);
        Assert.Null(TagLibFileAccess.Read(path).Overlay.GetField(AudioTagBlockKind.RiffInfo, "IART"));
    }
}
